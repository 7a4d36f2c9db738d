/*
 * Describes the step database as a typed DataSet of ten tables, each declared as a nested
 * DescriptorTable subclass. Tables whose columns are read through properties get a typed row
 * class. Two relations link Operation to TblGroupData by OperationID and TblGroupData to
 * TblFieldData by GroupID, and the row methods GetTblGroupDataRows and GetTblFieldDataRows follow
 * them. Paired New and Add row methods create and insert rows of the group, field, range and
 * conditional-logic tables. OperationGroupFieldData has no key and is filled by a join, not from
 * one stored table. The second namespace holds read-only adapters and UpdatingTableAdapter ones,
 * which are also given their key column name.
 */
using System.Data;

namespace BelneLia.BatchPlus.ABPDTableDescriptors
{
    /// <summary>
    /// Typed DataSet of the step database: the step, its operations and the group, field and
    /// range rows that hold each operation's stored values.
    /// </summary>
    /// <remarks>
    /// The relations carry no constraints: the save path adds field and range rows before their
    /// group row.
    /// </remarks>
    public class StepDataSet : DataSet
    {
        /// <summary>
        /// These names are shared by the constructor, which adds the relations, and by the row
        /// methods, which look them up. Renaming one here renames both uses.
        /// </summary>
        private const string OperationGroupRelation = "Operation_TblGroupData";
        private const string GroupFieldRelation = "TblGroupData_TblFieldData";

        /// <summary>
        /// Tables are added before the relations, because a relation can only be added when both of
        /// its tables already belong to this DataSet.
        /// </summary>
        public StepDataSet()
        {
            DataSetName = "StepDataSet";
            Step = AddTable(new StepDataTable());
            UnitProcedure = AddTable(new UnitProcedureDataTable());
            _Operation_To_UnitProcedure = AddTable(new _Operation_To_UnitProcedureDataTable());
            StepActivityCoefficients = AddTable(new StepActivityCoefficientsDataTable());
            Operation = AddTable(new OperationDataTable());
            TblGroupData = AddTable(new TblGroupDataDataTable());
            TblFieldData = AddTable(new TblFieldDataDataTable());
            TblRangeData = AddTable(new TblRangeDataDataTable());
            OperationConditionalLogicParameter = AddTable(new OperationConditionalLogicParameterDataTable());
            OperationGroupFieldData = AddTable(new OperationGroupFieldDataDataTable());

            // The parent column is Operation.OperationID, that table's primary key. The false
            // argument creates no unique or foreign-key constraint, so a group row whose
            // OperationID matches no Operation row is still accepted.
            Relations.Add(new DataRelation(OperationGroupRelation, Operation.Columns["OperationID"],
                TblGroupData.Columns["OperationID"], false));
            // Uses the GroupIDColumn property, the same column object as that table's primary key.
            // Field rows are matched by equal GroupID values; TblRangeData takes part in no
            // relation.
            Relations.Add(new DataRelation(GroupFieldRelation, TblGroupData.GroupIDColumn,
                TblFieldData.Columns["GroupID"], false));
        }

        public StepDataTable Step { get; }

        public UnitProcedureDataTable UnitProcedure { get; }

        public _Operation_To_UnitProcedureDataTable _Operation_To_UnitProcedure { get; }

        public StepActivityCoefficientsDataTable StepActivityCoefficients { get; }

        public OperationDataTable Operation { get; }

        public TblGroupDataDataTable TblGroupData { get; }

        public TblFieldDataDataTable TblFieldData { get; }

        public TblRangeDataDataTable TblRangeData { get; }

        public OperationConditionalLogicParameterDataTable OperationConditionalLogicParameter { get; }

        /// <summary>
        /// The stored values of one operation instance: each field row joined with its group and
        /// operation.
        /// </summary>
        public OperationGroupFieldDataDataTable OperationGroupFieldData { get; }

        private T AddTable<T>(T table) where T : DataTable
        {
            Tables.Add(table);
            return table;
        }

        #region Step

        public class StepDataTable : DescriptorTable<StepRow>
        {
            /// <summary>
            /// The table has no primary key. The sample step file inserts StepID and PlantID as
            /// well, but neither is a column of this DataTable; only InputUOMSetID (1 in the
            /// sample) is.
            /// </summary>
            public StepDataTable()
                : base("Step")
            {
                AddColumn("InputUOMSetID", typeof(int));
                AddColumn("ActivityCoefficientModel", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new StepRow(builder);
            }
        }

        public class StepRow : DescriptorRow
        {
            internal StepRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int InputUOMSetID
            {
                get { return GetValue<int>("InputUOMSetID"); }
                set { SetValue("InputUOMSetID", value); }
            }

            public int ActivityCoefficientModel
            {
                get { return GetValue<int>("ActivityCoefficientModel"); }
                set { SetValue("ActivityCoefficientModel", value); }
            }

            /// <summary>
            /// ActivityCoefficientModel may be null in a stored step; this check tells that apart
            /// from a model value of 0.
            /// </summary>
            public bool IsActivityCoefficientModelNull()
            {
                return IsNull("ActivityCoefficientModel");
            }
        }

        #endregion

        #region UnitProcedure, Operation-To-UnitProcedure, StepActivityCoefficients

        /// <summary>
        /// No row class is declared for this table or for the two tables after it.
        /// </summary>
        public class UnitProcedureDataTable : DescriptorTable
        {
            public UnitProcedureDataTable()
                : base("UnitProcedure")
            {
                AddColumn("UnitProcedureID", typeof(int));
            }
        }

        public class _Operation_To_UnitProcedureDataTable : DescriptorTable
        {
            public _Operation_To_UnitProcedureDataTable()
                : base("Operation-To-UnitProcedure")
            {
                AddColumn("OperationID", typeof(int));
                AddColumn("UnitProcedureID", typeof(int));
            }
        }

        /// <summary>
        /// Activity coefficients of the step's materials; row n is the default of dialog row n.
        /// </summary>
        public class StepActivityCoefficientsDataTable : DescriptorTable
        {
            /// <summary>
            /// The table has no key, so rows keep the order in which they are loaded.
            /// </summary>
            public StepActivityCoefficientsDataTable()
                : base("StepActivityCoefficients")
            {
                AddColumn("MaterialID", typeof(int));
                AddColumn("ActivityCoefficient", typeof(double));
            }
        }

        #endregion

        #region Operation

        public class OperationDataTable : DescriptorTable<OperationRow>
        {
            public OperationDataTable()
                : base("Operation")
            {
                // OperationID is declared with AddColumn, unlike the key columns of the group,
                // field, range and conditional-logic tables, which use AddIDColumn.
                DataColumn id = AddColumn("OperationID", typeof(int));
                AddColumn("OperationTypeID", typeof(int));
                AddColumn("ModelTypeID", typeof(int));
                AddColumn("RecipeText", typeof(string));
                AddColumn("BatchPlusLabel", typeof(string));
                PrimaryKey = new[] { id };
            }

            /// <summary>
            /// Returns null when the ID is absent. Once the sample step file is loaded, 7 finds the
            /// operation labelled 'Charge water'.
            /// </summary>
            public OperationRow FindByOperationID(int operationID)
            {
                return (OperationRow)Rows.Find(operationID);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new OperationRow(builder);
            }
        }

        public class OperationRow : DescriptorRow
        {
            internal OperationRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int OperationID
            {
                get { return GetValue<int>("OperationID"); }
                set { SetValue("OperationID", value); }
            }

            public int ModelTypeID
            {
                get { return GetValue<int>("ModelTypeID"); }
                set { SetValue("ModelTypeID", value); }
            }

            public string RecipeText
            {
                get { return GetValue<string>("RecipeText"); }
                set { SetValue("RecipeText", value); }
            }

            public string BatchPlusLabel
            {
                get { return GetValue<string>("BatchPlusLabel"); }
                set { SetValue("BatchPlusLabel", value); }
            }

            /// <summary>
            /// ModelTypeID may be null in a stored operation; check it before reading the int
            /// property.
            /// </summary>
            public bool IsModelTypeIDNull()
            {
                return IsNull("ModelTypeID");
            }

            public TblGroupDataRow[] GetTblGroupDataRows()
            {
                // Looks the relation up by name in the DataSet that owns this row's table, so the
                // row must belong to a table inside a StepDataSet. The cast to TblGroupDataRow[]
                // holds only when the child table creates its row arrays with that element type.
                return (TblGroupDataRow[])GetChildRows(Table.DataSet.Relations[OperationGroupRelation]);
            }
        }

        #endregion

        #region TblGroupData

        public class TblGroupDataDataTable : DescriptorTable<TblGroupDataRow>
        {
            public TblGroupDataDataTable()
                : base("TblGroupData")
            {
                // Kept in a property so that StepDataSet builds its relation on this exact column
                // object, the same one used as the primary key.
                GroupIDColumn = AddIDColumn("GroupID");
                AddColumn("OperationID", typeof(int));
                AddColumn("GroupTypeID", typeof(int));
                AddColumn("GroupIndex", typeof(int));
                AddColumn("SequenceNumber", typeof(int));
                PrimaryKey = new[] { GroupIDColumn };
            }

            public DataColumn GroupIDColumn { get; }

            /// <summary>
            /// Creates a detached row that stays out of the table until AddTblGroupDataRow is
            /// called. Adding one whose GroupID equals that of an existing row throws a
            /// ConstraintException, because GroupID is the key.
            /// </summary>
            public TblGroupDataRow NewTblGroupDataRow()
            {
                return (TblGroupDataRow)NewRow();
            }

            public void AddTblGroupDataRow(TblGroupDataRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TblGroupDataRow(builder);
            }
        }

        public class TblGroupDataRow : DescriptorRow
        {
            internal TblGroupDataRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int GroupID
            {
                get { return GetValue<int>("GroupID"); }
                set { SetValue("GroupID", value); }
            }

            public int OperationID
            {
                get { return GetValue<int>("OperationID"); }
                set { SetValue("OperationID", value); }
            }

            /// <summary>
            /// Holds the group type, which in the sample step file is 200003, the fourth Key
            /// argument used for this operation's elements.
            /// </summary>
            public int GroupTypeID
            {
                get { return GetValue<int>("GroupTypeID"); }
                set { SetValue("GroupTypeID", value); }
            }

            public int GroupIndex
            {
                get { return GetValue<int>("GroupIndex"); }
                set { SetValue("GroupIndex", value); }
            }

            public int SequenceNumber
            {
                get { return GetValue<int>("SequenceNumber"); }
                set { SetValue("SequenceNumber", value); }
            }

            /// <summary>
            /// The field rows with this row's GroupID; works on a row not yet added to its table.
            /// </summary>
            public TblFieldDataRow[] GetTblFieldDataRows()
            {
                // Follows the relation by its constant name; the cast holds only when TblFieldData
                // creates its row arrays as TblFieldDataRow[].
                return (TblFieldDataRow[])GetChildRows(Table.DataSet.Relations[GroupFieldRelation]);
            }
        }

        #endregion

        #region TblFieldData

        public class TblFieldDataDataTable : DescriptorTable<TblFieldDataRow>
        {
            public TblFieldDataDataTable()
                : base("TblFieldData")
            {
                // FieldID is the key. In the sample step file, one field row fills DoubleValue 2.5
                // with UOM 'g' and the other fills StringValue 'Water', each with NULL inserted in
                // the value column it does not use.
                FieldIDColumn = AddIDColumn("FieldID");
                AddColumn("GroupID", typeof(int));
                AddColumn("FieldTypeID", typeof(int));
                AddColumn("SubGroupIndex", typeof(int));
                AddColumn("OpFieldID", typeof(int));
                AddColumn("LongValue", typeof(int));
                AddColumn("DoubleValue", typeof(double));
                AddColumn("StringValue", typeof(string));
                AddColumn("UOM", typeof(string));
                PrimaryKey = new[] { FieldIDColumn };
            }

            public DataColumn FieldIDColumn { get; }

            /// <summary>
            /// The new row is detached until AddTblFieldDataRow is called. Its GroupID may name a
            /// group row that has not been added yet, since the relation carries no constraint.
            /// </summary>
            public TblFieldDataRow NewTblFieldDataRow()
            {
                return (TblFieldDataRow)NewRow();
            }

            public void AddTblFieldDataRow(TblFieldDataRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TblFieldDataRow(builder);
            }
        }

        public class TblFieldDataRow : DescriptorRow
        {
            internal TblFieldDataRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Links the field to its group by value. GetTblFieldDataRows and the load query both
            /// find the field through this column.
            /// </summary>
            public int GroupID
            {
                get { return GetValue<int>("GroupID"); }
                set { SetValue("GroupID", value); }
            }

            public int FieldTypeID
            {
                get { return GetValue<int>("FieldTypeID"); }
                set { SetValue("FieldTypeID", value); }
            }

            public int SubGroupIndex
            {
                get { return GetValue<int>("SubGroupIndex"); }
                set { SetValue("SubGroupIndex", value); }
            }

            public int OpFieldID
            {
                get { return GetValue<int>("OpFieldID"); }
                set { SetValue("OpFieldID", value); }
            }

            public int LongValue
            {
                get { return GetValue<int>("LongValue"); }
                set { SetValue("LongValue", value); }
            }

            public double DoubleValue
            {
                get { return GetValue<double>("DoubleValue"); }
                set { SetValue("DoubleValue", value); }
            }

            public string StringValue
            {
                get { return GetValue<string>("StringValue"); }
                set { SetValue("StringValue", value); }
            }

            public string UOM
            {
                get { return GetValue<string>("UOM"); }
                set { SetValue("UOM", value); }
            }

            /// <summary>
            /// A null SubGroupIndex can only be told apart from 0 through this check.
            /// </summary>
            public bool IsSubGroupIndexNull()
            {
                return IsNull("SubGroupIndex");
            }

            /// <summary>
            /// A field that holds a number may leave StringValue null, as the sample's 2.5 row
            /// does, so check it before reading the string.
            /// </summary>
            public bool IsStringValueNull()
            {
                return IsNull("StringValue");
            }
        }

        #endregion

        #region TblRangeData

        public class TblRangeDataDataTable : DescriptorTable<TblRangeDataRow>
        {
            public TblRangeDataDataTable()
                : base("TblRangeData")
            {
                // RangeID is the key. Each range row carries its own GroupID, SubGroupIndex and
                // FieldTypeID, and each of its two bounds comes with its own unit and width.
                RangeIDColumn = AddIDColumn("RangeID");
                AddColumn("GroupID", typeof(int));
                AddColumn("SubGroupIndex", typeof(int));
                AddColumn("FieldTypeID", typeof(int));
                AddColumn("RangeTypeID", typeof(int));
                AddColumn("RangeCategory", typeof(int));
                AddColumn("Low", typeof(double));
                AddColumn("LowUOM", typeof(string));
                AddColumn("LowWidth", typeof(short));
                AddColumn("High", typeof(double));
                AddColumn("HighUOM", typeof(string));
                AddColumn("HighWidth", typeof(short));
                PrimaryKey = new[] { RangeIDColumn };
            }

            public DataColumn RangeIDColumn { get; }

            /// <summary>
            /// The new row is detached until AddTblRangeDataRow is called; adding a row whose
            /// RangeID is already present throws a ConstraintException.
            /// </summary>
            public TblRangeDataRow NewTblRangeDataRow()
            {
                return (TblRangeDataRow)NewRow();
            }

            public void AddTblRangeDataRow(TblRangeDataRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TblRangeDataRow(builder);
            }
        }

        public class TblRangeDataRow : DescriptorRow
        {
            internal TblRangeDataRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Ties the range to a group by value only, because no relation in this DataSet covers
            /// TblRangeData.
            /// </summary>
            public int GroupID
            {
                get { return GetValue<int>("GroupID"); }
                set { SetValue("GroupID", value); }
            }

            public int SubGroupIndex
            {
                get { return GetValue<int>("SubGroupIndex"); }
                set { SetValue("SubGroupIndex", value); }
            }

            public int FieldTypeID
            {
                get { return GetValue<int>("FieldTypeID"); }
                set { SetValue("FieldTypeID", value); }
            }

            public int RangeTypeID
            {
                get { return GetValue<int>("RangeTypeID"); }
                set { SetValue("RangeTypeID", value); }
            }

            public int RangeCategory
            {
                get { return GetValue<int>("RangeCategory"); }
                set { SetValue("RangeCategory", value); }
            }

            public double Low
            {
                get { return GetValue<double>("Low"); }
                set { SetValue("Low", value); }
            }

            public string LowUOM
            {
                get { return GetValue<string>("LowUOM"); }
                set { SetValue("LowUOM", value); }
            }

            /// <summary>
            /// Both width columns are typed short (Int16), so their values must lie in
            /// -32768..32767.
            /// </summary>
            public short LowWidth
            {
                get { return GetValue<short>("LowWidth"); }
                set { SetValue("LowWidth", value); }
            }

            public double High
            {
                get { return GetValue<double>("High"); }
                set { SetValue("High", value); }
            }

            public string HighUOM
            {
                get { return GetValue<string>("HighUOM"); }
                set { SetValue("HighUOM", value); }
            }

            public short HighWidth
            {
                get { return GetValue<short>("HighWidth"); }
                set { SetValue("HighWidth", value); }
            }

            /// <summary>
            /// Either bound may be null; these checks tell an absent bound apart from a bound of 0.
            /// </summary>
            public bool IsLowNull()
            {
                return IsNull("Low");
            }

            /// <summary>
            /// Each unit can be null independently of its bound, so a bound and its unit are
            /// checked separately.
            /// </summary>
            public bool IsLowUOMNull()
            {
                return IsNull("LowUOM");
            }

            public bool IsHighNull()
            {
                return IsNull("High");
            }

            public bool IsHighUOMNull()
            {
                return IsNull("HighUOM");
            }
        }

        #endregion

        #region OperationConditionalLogicParameter

        /// <summary>
        /// Conditional timing of an operation ("Starts-After" a delay).
        /// </summary>
        public class OperationConditionalLogicParameterDataTable : DescriptorTable<OperationConditionalLogicParameterRow>
        {
            public OperationConditionalLogicParameterDataTable()
                : base("OperationConditionalLogicParameter")
            {
                // ID is the key, made with AddIDColumn like the keys of the other writable tables.
                // CurrentOperationID links the row to an operation by value, with no relation in
                // this DataSet.
                DataColumn id = AddIDColumn("ID");
                AddColumn("CurrentOperationID", typeof(int));
                AddColumn("ConditionalLogic", typeof(string));
                AddColumn("OperationParameterID", typeof(int));
                AddColumn("Delay", typeof(double));
                AddColumn("DelayUOM", typeof(string));
                PrimaryKey = new[] { id };
            }

            /// <summary>
            /// Creates a detached row that stays out of the table until
            /// AddOperationConditionalLogicParameterRow is called.
            /// </summary>
            public OperationConditionalLogicParameterRow NewOperationConditionalLogicParameterRow()
            {
                return (OperationConditionalLogicParameterRow)NewRow();
            }

            public void AddOperationConditionalLogicParameterRow(OperationConditionalLogicParameterRow row)
            {
                Rows.Add(row);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new OperationConditionalLogicParameterRow(builder);
            }
        }

        public class OperationConditionalLogicParameterRow : DescriptorRow
        {
            internal OperationConditionalLogicParameterRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int CurrentOperationID
            {
                get { return GetValue<int>("CurrentOperationID"); }
                set { SetValue("CurrentOperationID", value); }
            }

            public string ConditionalLogic
            {
                get { return GetValue<string>("ConditionalLogic"); }
                set { SetValue("ConditionalLogic", value); }
            }

            public int OperationParameterID
            {
                get { return GetValue<int>("OperationParameterID"); }
                set { SetValue("OperationParameterID", value); }
            }

            public double Delay
            {
                get { return GetValue<double>("Delay"); }
                set { SetValue("Delay", value); }
            }

            public string DelayUOM
            {
                get { return GetValue<string>("DelayUOM"); }
                set { SetValue("DelayUOM", value); }
            }
        }

        #endregion

        #region OperationGroupFieldData

        public class OperationGroupFieldDataDataTable : DescriptorTable<OperationGroupFieldDataRow>
        {
            /// <summary>
            /// The names and order of these fourteen columns match the fourteen columns selected by
            /// SelectByOperationID, and the two lists must be kept in step. There is no key,
            /// because each row stands for a field joined with its group and operation, not for one
            /// stored row.
            /// </summary>
            public OperationGroupFieldDataDataTable()
                : base("OperationGroupFieldData")
            {
                AddColumn("OperationID", typeof(int));
                AddColumn("OperationTypeID", typeof(int));
                AddColumn("ModelTypeID", typeof(int));
                AddColumn("RecipeText", typeof(string));
                AddColumn("GroupID", typeof(int));
                AddColumn("GroupTypeID", typeof(int));
                AddColumn("GroupIndex", typeof(int));
                AddColumn("SequenceNumber", typeof(int));
                AddColumn("FieldTypeID", typeof(int));
                AddColumn("SubGroupIndex", typeof(int));
                AddColumn("LongValue", typeof(int));
                AddColumn("DoubleValue", typeof(double));
                AddColumn("StringValue", typeof(string));
                AddColumn("UOM", typeof(string));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new OperationGroupFieldDataRow(builder);
            }
        }

        public class OperationGroupFieldDataRow : DescriptorRow
        {
            internal OperationGroupFieldDataRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Repeated on every row of one operation; with the sample step file each row carries
            /// 12.
            /// </summary>
            public int OperationTypeID
            {
                get { return GetValue<int>("OperationTypeID"); }
                set { SetValue("OperationTypeID", value); }
            }

            public int ModelTypeID
            {
                get { return GetValue<int>("ModelTypeID"); }
                set { SetValue("ModelTypeID", value); }
            }

            public string RecipeText
            {
                get { return GetValue<string>("RecipeText"); }
                set { SetValue("RecipeText", value); }
            }

            public int GroupID
            {
                get { return GetValue<int>("GroupID"); }
                set { SetValue("GroupID", value); }
            }

            public int GroupTypeID
            {
                get { return GetValue<int>("GroupTypeID"); }
                set { SetValue("GroupTypeID", value); }
            }

            public int GroupIndex
            {
                get { return GetValue<int>("GroupIndex"); }
                set { SetValue("GroupIndex", value); }
            }

            public int SequenceNumber
            {
                get { return GetValue<int>("SequenceNumber"); }
                set { SetValue("SequenceNumber", value); }
            }

            public int FieldTypeID
            {
                get { return GetValue<int>("FieldTypeID"); }
                set { SetValue("FieldTypeID", value); }
            }

            public int SubGroupIndex
            {
                get { return GetValue<int>("SubGroupIndex"); }
                set { SetValue("SubGroupIndex", value); }
            }

            public int LongValue
            {
                get { return GetValue<int>("LongValue"); }
                set { SetValue("LongValue", value); }
            }

            public double DoubleValue
            {
                get { return GetValue<double>("DoubleValue"); }
                set { SetValue("DoubleValue", value); }
            }

            public string StringValue
            {
                get { return GetValue<string>("StringValue"); }
                set { SetValue("StringValue", value); }
            }

            public string UOM
            {
                get { return GetValue<string>("UOM"); }
                set { SetValue("UOM", value); }
            }

            public bool IsRecipeTextNull()
            {
                return IsNull("RecipeText");
            }

            public bool IsGroupIndexNull()
            {
                return IsNull("GroupIndex");
            }

            public bool IsSequenceNumberNull()
            {
                return IsNull("SequenceNumber");
            }

            public bool IsSubGroupIndexNull()
            {
                return IsNull("SubGroupIndex");
            }

            public bool IsLongValueNull()
            {
                return IsNull("LongValue");
            }

            /// <summary>
            /// Each value column has its own null check, so a reader can find which value a field
            /// stored. For the sample's first field, DoubleValue is 2.5 and StringValue is null.
            /// </summary>
            public bool IsDoubleValueNull()
            {
                return IsNull("DoubleValue");
            }

            public bool IsStringValueNull()
            {
                return IsNull("StringValue");
            }

            /// <summary>
            /// For the sample's second field, UOM is null and StringValue is 'Water'.
            /// </summary>
            public bool IsUOMNull()
            {
                return IsNull("UOM");
            }
        }

        #endregion
    }
}

namespace BelneLia.BatchPlus.ABPDTableDescriptors.StepDataSetTableAdapters
{
    /// <summary>
    /// Reads the Step table.
    /// </summary>
    public class StepTableAdapter : DescriptorTableAdapter<StepDataSet.StepDataTable>
    {
        public StepTableAdapter()
            : base("Step")
        {
        }
    }

    /// <summary>
    /// Reads the UnitProcedure table.
    /// </summary>
    public class UnitProcedureTableAdapter : DescriptorTableAdapter<StepDataSet.UnitProcedureDataTable>
    {
        public UnitProcedureTableAdapter()
            : base("UnitProcedure")
        {
        }
    }

    /// <summary>
    /// Reads the Operation-To-UnitProcedure table.
    /// </summary>
    public class Operation_To_UnitProcedureTableAdapter : DescriptorTableAdapter<StepDataSet._Operation_To_UnitProcedureDataTable>
    {
        /// <summary>
        /// Square brackets quote the hyphenated table name for SQL.
        /// </summary>
        public Operation_To_UnitProcedureTableAdapter()
            : base("[Operation-To-UnitProcedure]")
        {
        }
    }

    /// <summary>
    /// Reads the StepActivityCoefficients table.
    /// </summary>
    public class StepActivityCoefficientsTableAdapter : DescriptorTableAdapter<StepDataSet.StepActivityCoefficientsDataTable>
    {
        public StepActivityCoefficientsTableAdapter()
            : base("StepActivityCoefficients")
        {
        }
    }

    /// <summary>
    /// Reads and writes the Operation table.
    /// </summary>
    public class OperationTableAdapter : UpdatingTableAdapter<StepDataSet.OperationDataTable>
    {
        /// <summary>
        /// The second argument names the key column, OperationID, which is also the primary key of
        /// the DataTable. The other updating adapters below likewise name GroupID, FieldID, RangeID
        /// and ID.
        /// </summary>
        public OperationTableAdapter()
            : base("Operation", "OperationID")
        {
        }
    }

    /// <summary>
    /// Reads and writes the TblGroupData table.
    /// </summary>
    public class TblGroupDataTableAdapter : UpdatingTableAdapter<StepDataSet.TblGroupDataDataTable>
    {
        public TblGroupDataTableAdapter()
            : base("TblGroupData", "GroupID")
        {
        }
    }

    /// <summary>
    /// Reads and writes the TblFieldData table.
    /// </summary>
    public class TblFieldDataTableAdapter : UpdatingTableAdapter<StepDataSet.TblFieldDataDataTable>
    {
        public TblFieldDataTableAdapter()
            : base("TblFieldData", "FieldID")
        {
        }
    }

    /// <summary>
    /// Reads and writes the TblRangeData table.
    /// </summary>
    public class TblRangeDataTableAdapter : UpdatingTableAdapter<StepDataSet.TblRangeDataDataTable>
    {
        public TblRangeDataTableAdapter()
            : base("TblRangeData", "RangeID")
        {
        }
    }

    /// <summary>
    /// Reads and writes the OperationConditionalLogicParameter table.
    /// </summary>
    public class OperationConditionalLogicParameterTableAdapter : UpdatingTableAdapter<StepDataSet.OperationConditionalLogicParameterDataTable>
    {
        public OperationConditionalLogicParameterTableAdapter()
            : base("OperationConditionalLogicParameter", "ID")
        {
        }
    }

    /// <summary>
    /// Reads the stored values of one operation instance: its field rows joined with their group
    /// and operation rows, in the order they were saved.
    /// </summary>
    public class OperationGroupFieldDataTableAdapter : DescriptorTableAdapter
    {
        /// <summary>
        /// The inner joins return rows only for groups that have at least one field row. An
        /// operation without groups, or a group without fields, therefore adds nothing. Rows are
        /// sorted by GroupID, then by FieldID, which is sorted on without being selected. OpFieldID
        /// and range rows are not read. With the sample step file, operation 7 yields two rows,
        /// both from group 1: field 1 (type 100101, 2.5, 'g') and then field 2 (type 100102,
        /// 'Water').
        /// </summary>
        private const string SelectByOperationID =
            "SELECT Operation.OperationID, Operation.OperationTypeID, Operation.ModelTypeID, Operation.RecipeText, "
            + "TblGroupData.GroupID, TblGroupData.GroupTypeID, TblGroupData.GroupIndex, TblGroupData.SequenceNumber, "
            + "TblFieldData.FieldTypeID, TblFieldData.SubGroupIndex, TblFieldData.LongValue, TblFieldData.DoubleValue, "
            + "TblFieldData.StringValue, TblFieldData.UOM "
            + "FROM (Operation INNER JOIN TblGroupData ON Operation.OperationID = TblGroupData.OperationID) "
            + "INNER JOIN TblFieldData ON TblGroupData.GroupID = TblFieldData.GroupID "
            + "WHERE Operation.OperationID = ? "
            + "ORDER BY TblGroupData.GroupID, TblFieldData.FieldID";

        public OperationGroupFieldDataTableAdapter()
            : base("OperationGroupFieldData")
        {
        }

        /// <summary>
        /// Binds the operation ID to the query's single ? placeholder and puts the resulting rows
        /// into the given table.
        /// </summary>
        public int FillByOperationID(StepDataSet.OperationGroupFieldDataDataTable dataTable, int operationID)
        {
            return FillWithQuery(dataTable, SelectByOperationID, operationID);
        }
    }
}
