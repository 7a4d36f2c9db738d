/*
 * Holds compile-time string constants for the language files and for the tables and columns of the
 * language database, with one nested class per table. LanguageDBManager and RecipeDataConvertor
 * read query results by these names, so a column renamed in the database must be renamed here as
 * well. Because they are const, their values are copied into calling code when it is compiled, so
 * callers must be rebuilt after any change.
 */
using System;

namespace BelneLia.BatchPlus.DataAccessLayer.Language
{
    public class ConstLangDb
    {
        //LANG FILE
        public const string DIR_NAME = "/Language/";
        /// <summary>
        /// Every language file name has the form BP, then the language name, then the .lng
        /// extension.
        /// </summary>
        public const string EN_NAME = "BPEnglish.lng";
        public const string FR_NAME = "BPFrench.lng";
        public const string GE_NAME = "BPGerman.lng";
        public const string IT_NAME = "BPItalian.lng";
        public const string JA_NAME = "BPJapanese.lng";
        public const string KO_NAME = "BPKorean.lng";
        public const string PO_NAME = "BPPortuguese.lng";
        public const string SP_NAME = "BPSpanish.lng";
        public const string SW_NAME = "BPSwedish.lng";

        //VERSION TABLE FIELDS
        public class VersionTable
        {
            /// <summary>
            /// The table and its version column carry the same text, so TABLE_NAME and
            /// VERSION_FIELD have equal values but name different things; use the one that fits the
            /// role.
            /// </summary>
            public const string TABLE_NAME = "BatchPlusVersion";
            public const string VERSION_FIELD = "BatchPlusVersion";
            public const string CONDATE_FIELD = "ConversionDate";
            public const string COMPRESS_FIELD = "Compressed";
        }

        //OPERATION LIBRARY TABLE FIELDS
        public class OperationLibTable
        {
            public const string TABLE_NAME = "OperationLibrary";
            public const string OPTYPEID_FIELD = "OperationTypeID";
            public const string OPTYPENAME_FIELD = "OperationTypeName";
            public const string OPDEFLABLE_FIELD = "OperationDefaultLabel";
        }

        //FIELD LABEL LIBRARY TABLE FIELDS
        public class FieldLabelLibTable
        {
            public const string TABLE_NAME = "TblFieldLabelLibrary";
            public const string LABELID_FIELD = "FieldLabelID";
            public const string LABEL_FIELD = "FieldLabel";
        }

        //FIELD LIBRARY TABLE FIELDS
        public class FieldLibTable
        {
            public const string TABLE_NAME = "TblFieldLibrary";
            public const string TYPEID_FIELD = "FieldTypeID";
            public const string NAME_FIELD = "FieldName";
            public const string UOM_FIELD = "UOMBasis";
            public const string TYPE_FIELD = "FieldType";
        }

        //GROUP FIELD RELATION TABLE FIELDS
        public class GroupFieldRelationTable
        {
            public const string TABLE_NAME = "TblGroupFieldRelations";
            public const string ID_FIELD = "GFLID";
            public const string GROUPTYPEID_FIELD = "GroupTypeID";
            public const string FIELDTYPEID_FIELD = "FieldTypeID";
        }

        //GROUP INDEX LIBRARY TABLE FIELDS
        public class GroupIndexLibTable
        {
            public const string TABLE_NAME = "TblGroupIndexLibrary";
            public const string INDEX_FIELD = "GroupIndex";
            public const string DESCRIPTION_FIELD = "Description";
        }

        //GROUP LABEL LIBRARY TABLE FIELDS
        public class GroupLabelLibTable
        {
            public const string TABLE_NAME = "TblGroupLabelLibrary";
            public const string ID_FIELD = "GroupLabelID";
            public const string LABLE_FIELD = "GroupLabel";
        }

        //GROUP LIBRARY TABLE FIELDS
        public class GroupLibTable
        {
            public const string TABLE_NAME = "TblGroupLibrary";
            public const string ID_FIELD = "GroupTypeID";
            public const string NAME_FIELD = "GroupName";
        }

        //GROUP RECIPE TABLE FIELDS
        public class GroupRecipeTable
        {
            /// <summary>
            /// LanguageDBManager passes HEAD_FIELD, FIELDTYPEID_FIELD, TAIL_FIELD and
            /// SORTORDER_FIELD from this class to RecipeDataConvertor.ConvertToRecipeData when it
            /// converts generic group recipe rows.
            /// </summary>
            public const string TABLE_NAME = "TblGroupRecipe";
            public const string RECIPEID_FIELD = "GroupRecipeID";
            public const string GROUPTYPEID_FIELD = "GroupTypeID";
            /// <summary>
            /// Head and Tail cells may be null; the converter then leaves strHead or strTail of the
            /// RecipeData null.
            /// </summary>
            public const string HEAD_FIELD = "Head";
            public const string FIELDTYPEID_FIELD = "FieldTypeID";
            public const string TAIL_FIELD = "Tail";
            /// <summary>
            /// The converter reads this column with a cast to short?, so it must hold 16-bit
            /// integers or the cast throws.
            /// </summary>
            public const string SORTORDER_FIELD = "SortOrder";
            public const string VERSION_FIELD = "Version";
        }

        //OPERATION GROUP FIELD TABLE FIELDS
        public class OperationGroupFieldLibTable
        {
            public const string TABLE_NAME = "TblOperationGroupFieldLibrary";
            public const string GROUPFIELDID_FIELD = "OperationGroupFieldID";
            public const string GROUPID_FIELD = "OperationGroupID";
            public const string FIELDTYPEID_FIELD = "FieldTypeID";
            public const string FIELDLABELID_FIELD = "FieldLabelID";
            public const string RANGEEXIST_FIELD = "RangeExists";
            public const string VAPOREMEXIST_FIELD = "VaporEmissionExists";
        }

        //OPERATION GROUP TABLE FIELDS
        public class OperationGroupTable
        {
            public const string TABLE_NAME = "TblOperationGroupLibrary";
            public const string OPGROUPID_FIELD = "OperationGroupID";
            public const string OPTYPEID_FIELD = "OperationTypeID";
            public const string GPTYPEID_FIELD = "GroupTypeID";
            public const string GPINDEX_FIELD = "GroupIndex";
            public const string GPLABELID_FIELD = "GroupLabelID";
        }

        //OPERATION GROUP RECIPE TABLE FIELDS
        public class OperationGroupRecipeTable
        {
            /// <summary>
            /// Has the same column layout as GroupRecipeTable but is keyed by operation group.
            /// LanguageDBManager passes these names when it converts rows of the operation group
            /// recipe query.
            /// </summary>
            public const string TABLE_NAME = "TblOperationGroupRecipe";
            public const string OPGPRECIPEID_FIELD = "OperationGroupRecipeID";
            public const string OPGPID_FIELD = "OperationGroupID";
            public const string HEAD_FIELD = "Head";
            public const string FIELDTYPEID_FIELD = "FieldTypeID";
            public const string TAIL_FIELD = "Tail";
            public const string SORTORDER_FIELD = "SortOrder";
            public const string VERSION_FIELD = "Version";
        }

        //OPERATION GROUP TEXT TABLE FIELDS
        public class OperationGroupTextTable
        {
            /// <summary>
            /// RecipeDataConvertor.GetOperationGroupTextData reads Head, Tail, Separator and
            /// LastSeparator from the first row of a result and ignores any other rows.
            /// </summary>
            public const string TABLE_NAME = "TblOperationGroupText";
            public const string OPGPID_FIELD = "OperationGroupID";
            public const string HEAD_FIELD = "Head";
            public const string SEPARATOR_FIELD = "Separator";
            public const string LASTSEPARATOR_FIELD = "LastSeparator";
            public const string TAIL_FIELD = "Tail";
        }

        //RANGE RECIPE TABLE FIELDS
        public class RangeRecipeTable
        {
            public const string TABLE_NAME = "TblRangeRecipe";
            /// <summary>
            /// Key of the range recipes. The converter casts it to int and uses it as the
            /// dictionary key, so a repeated value makes the insert throw.
            /// </summary>
            public const string RANGESPTYPE_FIELD = "RangeSpecificationType";
            public const string FIELDHEAD_FIELD = "FieldHead";
            public const string FIELDTAIL_FIELD = "FieldTail";
            /// <summary>
            /// RangeHead, RangeMid and RangeTail become the three strings of RangeRecipeData; a
            /// null cell leaves its string null.
            /// </summary>
            public const string RANGEHEAD_FIELD = "RangeHead";
            public const string RANGEMID_FIELD = "RangeMid";
            public const string RANGETAIL_FIELD = "RangeTail";
        }

        //SPECIAL STRING TABLE
        public class SpecialStringsTable
        {
            /// <summary>
            /// LanguageDBManager builds its SELECT from TABLE_NAME but writes StringTypeID and
            /// RecipeString as literal column names, so renaming RECIPESTRING_FIELD here does not
            /// change that query.
            /// </summary>
            public const string TABLE_NAME = "TblSpecialStrings";
            public const string RECIPESTRING_FIELD = "RecipeString";
        }

    }

}
