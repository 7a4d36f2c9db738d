//+===========================================================================
// FILE DESCRIPTION:  TransformationSet, Transformation
//                    one database field and the model fields it may stand for.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    using System.Collections.Generic;

    /// <summary>
    /// One database field (DatabaseIDKey) with the model fields it can map to. With a selection
    /// key, the stored value of that field chooses the transformation (as text or as a number);
    /// without one, each transformation's hint field decides.
    /// </summary>
    public class TransformationSet
    {
        private readonly Key databaseIDKey;
        private readonly Key selectionIDKey;
        private readonly bool isSelectionStringBased;
        private readonly List<Transformation> transformations = new List<Transformation>();

        /// <summary>
        /// The database key is built from the operation type, group type, group index, element
        /// type and value type code (1 double, 2 long, 3 string).
        /// </summary>
        public TransformationSet(int operationTypeID, int groupTypeID, int groupIndex, int dataElementTypeID, int typeCode,
                                 Key selectionIDKey, bool isSelectionStringBased)
        {
            databaseIDKey = new Key(typeCode, operationTypeID, groupIndex, groupTypeID, dataElementTypeID);
            this.selectionIDKey = selectionIDKey;
            this.isSelectionStringBased = isSelectionStringBased;
        }

        public Key DatabaseIDKey
        {
            get { return databaseIDKey; }
        }

        /// <summary>
        /// The field whose stored value chooses the transformation, or null.
        /// </summary>
        public Key SelectionIDKey
        {
            get { return selectionIDKey; }
        }

        /// <summary>
        /// True when the selection value is compared as text, false as a whole number.
        /// </summary>
        public bool IsSelectionStringBased
        {
            get { return isSelectionStringBased; }
        }

        /// <summary>
        /// The transformations in priority order.
        /// </summary>
        public List<Transformation> Transformations
        {
            get { return transformations; }
        }

        public void Add(Transformation transformation)
        {
            transformations.Add(transformation);
        }
    }

    /// <summary>
    /// One model field (UIID) of a transformation set, chosen by a selection value or, when that
    /// is not given, by the presence of a hint field in the database.
    /// </summary>
    public class Transformation
    {
        private readonly Key uiid;
        private readonly string selectionValueString;
        private readonly int selectionValueInteger;
        private readonly Key hintFieldKey;

        public Transformation(Key uiid, string selectionValueString, Key hintFieldKey)
        {
            this.uiid = uiid;
            this.selectionValueString = selectionValueString;
            this.hintFieldKey = hintFieldKey;
        }

        public Transformation(Key uiid, int selectionValueInteger, Key hintFieldKey)
        {
            this.uiid = uiid;
            this.selectionValueInteger = selectionValueInteger;
            this.hintFieldKey = hintFieldKey;
        }

        public Key UIID
        {
            get { return uiid; }
        }

        public string SelectionValueString
        {
            get { return selectionValueString; }
        }

        public int SelectionValueInteger
        {
            get { return selectionValueInteger; }
        }

        public Key HintFieldKey
        {
            get { return hintFieldKey; }
        }
    }
}
