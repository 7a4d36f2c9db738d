/*
 * Defines the value structs that carry recipe text pieces from the language database to their
 * users. OperationGroupText holds a group's head, tail and separators, RangeRecipeData holds range
 * wording, RecipeData holds one field's text and lookup values, and RecipeCondition names a recipe
 * table and its ids. Because all of them are structs, a change made to a copy must be written
 * back.
 */
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.DataAccessLayer.Language
{
    public struct OperationGroupText
    {
        public string strHead;          //header string
        public string strTail;          //tail string
        public string strSeparator;     //Separator
        public string strLastSeparator; //Last Separator
        public string strTableSource;
        public int? nOperationTypeID;
        public int nGroupTypeID;
        public int? nGroupIndex;
    }

    public struct RangeRecipeData
    {
        public string rangeHead;
        public string rangeMid;
        public string rangeTail;
    }

    public struct RecipeCondition
    {
        public int nOperationGroupRecipeID;
        public int nOperationGroupID;
        public int nGroupRecipeID;
        public int nGroupTypeID;
        public int nVersionID;
        public ERecipeTable eRecipeTable;

        public enum ERecipeTable
        {
            E_GroupRecipe,
            E_OperationGroupRecipe,
            E_OperationGroupText
        }
    }

    public struct RecipeData
    {
        public string strHead;          //header string
        public string strRangeRecipe;   //range recipe string
        public string[] sRangeTextArray; //range text separated array
        public string strTail;          //tail string
        public int nFieldID;            //field type ID
        public DataElement dataElement; //data element of the field
        public int nIndex;
        public string strTableSource;   //Table Reference
        /// <summary>
        /// nOperationTypeID and nGroupIndex stay null for generic group recipes; nVersion is set
        /// for both kinds of recipe.
        /// </summary>
        public int? nVersion;
        public int? nOperationTypeID;
        public int nGroupTypeID;
        public int? nGroupIndex;
        /// <summary>
        /// Null when the SortOrder cell was null.
        /// </summary>
        public short? nSortOrder;
        public bool? isHeaderOfSeparator;
        public bool? isElementOfSeparator;
    }

}
