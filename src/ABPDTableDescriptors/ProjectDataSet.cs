/*
 * Describes the project database as a typed DataSet of eight tables, each a nested DescriptorTable
 * subclass whose constructor declares its columns and, where lookups are needed, a primary key.
 * All tables but PREFER-Models override NewRowFromBuilder, so the rows the table makes are
 * instances of the matching row class. Each property of a row class reads and writes the column of
 * the same name. The second namespace holds one adapter for each of the eight tables, plus one for
 * TblDefaultValues, which has no table in this set. Each adapter is built only from the table name
 * used in SQL.
 */
using System.Data;

namespace BelneLia.BatchPlus.ABPDTableDescriptors
{
    /// <summary>
    /// Typed DataSet of the project database: units of measure, comment types and the PREFER
    /// tables of default models and values.
    /// </summary>
    public class ProjectDataSet : DataSet
    {
        /// <summary>
        /// Each property is assigned from AddTable, so the typed property and its entry in Tables
        /// are the same object.
        /// </summary>
        public ProjectDataSet()
        {
            DataSetName = "ProjectDataSet";
            TblUOMSetDetail = AddTable(new TblUOMSetDetailDataTable());
            _PREFER_UnitsOfMeasureSet = AddTable(new _PREFER_UnitsOfMeasureSetDataTable());
            _PREFER_Models = AddTable(new _PREFER_ModelsDataTable());
            _PREFER_OperationDefaults = AddTable(new _PREFER_OperationDefaultsDataTable());
            _PREFER_VaporEmissionModels = AddTable(new _PREFER_VaporEmissionModelsDataTable());
            TblCommentLibrary = AddTable(new TblCommentLibraryDataTable());
            _PREFER_PhysicalPropertyModels = AddTable(new _PREFER_PhysicalPropertyModelsDataTable());
            _PREFER_DefaultECP = AddTable(new _PREFER_DefaultECPDataTable());
        }

        public TblUOMSetDetailDataTable TblUOMSetDetail { get; }

        public _PREFER_UnitsOfMeasureSetDataTable _PREFER_UnitsOfMeasureSet { get; }

        public _PREFER_ModelsDataTable _PREFER_Models { get; }

        public _PREFER_OperationDefaultsDataTable _PREFER_OperationDefaults { get; }

        public _PREFER_VaporEmissionModelsDataTable _PREFER_VaporEmissionModels { get; }

        public TblCommentLibraryDataTable TblCommentLibrary { get; }

        public _PREFER_PhysicalPropertyModelsDataTable _PREFER_PhysicalPropertyModels { get; }

        public _PREFER_DefaultECPDataTable _PREFER_DefaultECP { get; }

        /// <summary>
        /// Returns its argument so that one constructor line both registers the table in Tables and
        /// stores it in a get-only property. Adding a second table with a name already in Tables
        /// throws a DuplicateNameException.
        /// </summary>
        private T AddTable<T>(T table) where T : DataTable
        {
            Tables.Add(table);
            return table;
        }

        #region TblUOMSetDetail

        /// <summary>
        /// The unit chosen for each UOM type in each UOM set.
        /// </summary>
        public class TblUOMSetDetailDataTable : DescriptorTable<TblUOMSetDetailRow>
        {
            /// <summary>
            /// The key pairs the set ID with the UOM type, so a set holds at most one unit per
            /// type. Adding a second row with the same pair throws a ConstraintException.
            /// </summary>
            public TblUOMSetDetailDataTable()
                : base("TblUOMSetDetail")
            {
                DataColumn setID = AddColumn("UOMSetID", typeof(int));
                DataColumn uomType = AddColumn("UOMType", typeof(string));
                AddColumn("Unit", typeof(string));
                PrimaryKey = new[] { setID, uomType };
            }

            /// <summary>
            /// Relies on the two-column PrimaryKey set in the constructor, and takes the values in
            /// that same order. Returns null when no row matches. With the sample project file
            /// loaded, (1, "Mass") finds the row whose Unit is "kg".
            /// </summary>
            public TblUOMSetDetailRow FindByUOMSetIDUOMType(int UOMSetID, string UOMType)
            {
                return (TblUOMSetDetailRow)Rows.Find(new object[] { UOMSetID, UOMType });
            }

            /// <summary>
            /// The DataTable calls this for every row it makes, both through NewRow and while
            /// filling, so the cast in FindByUOMSetIDUOMType holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TblUOMSetDetailRow(builder);
            }
        }

        public class TblUOMSetDetailRow : DescriptorRow
        {
            internal TblUOMSetDetailRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Only Unit has a property; the two key columns have none on this row class.
            /// </summary>
            public string Unit
            {
                get { return GetValue<string>("Unit"); }
                set { SetValue("Unit", value); }
            }
        }

        #endregion

        #region PREFER-UnitsOfMeasureSet, PREFER-Models

        public class _PREFER_UnitsOfMeasureSetDataTable : DescriptorTable<_PREFER_UnitsOfMeasureSetRow>
        {
            /// <summary>
            /// The table has one column and no primary key, so it offers no Find. The sample
            /// project file puts one row here, with 1.
            /// </summary>
            public _PREFER_UnitsOfMeasureSetDataTable()
                : base("PREFER-UnitsOfMeasureSet")
            {
                AddColumn("InputUOMSetID", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new _PREFER_UnitsOfMeasureSetRow(builder);
            }
        }

        public class _PREFER_UnitsOfMeasureSetRow : DescriptorRow
        {
            internal _PREFER_UnitsOfMeasureSetRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int InputUOMSetID
            {
                get { return GetValue<int>("InputUOMSetID"); }
                set { SetValue("InputUOMSetID", value); }
            }
        }

        /// <summary>
        /// Extends the non-generic DescriptorTable and overrides no row factory, so no row class of
        /// its own is declared for it here.
        /// </summary>
        public class _PREFER_ModelsDataTable : DescriptorTable
        {
            public _PREFER_ModelsDataTable()
                : base("PREFER-Models")
            {
                AddColumn("ModelID", typeof(int));
            }
        }

        #endregion

        #region PREFER-OperationDefaults

        public class _PREFER_OperationDefaultsDataTable : DescriptorTable<_PREFER_OperationDefaultsRow>
        {
            public _PREFER_OperationDefaultsDataTable()
                : base("PREFER-OperationDefaults")
            {
                // OPDefaultID is typed double and is the primary key, so lookups pass a double.
                DataColumn id = AddColumn("OPDefaultID", typeof(double));
                AddColumn("CurrentDefaultValue", typeof(double));
                PrimaryKey = new[] { id };
            }

            /// <summary>
            /// Returns null when no row has that ID. Matching is by exact double value, so 3 and
            /// 3.0 find the same row, but a computed value that differs only by rounding does not.
            /// </summary>
            public _PREFER_OperationDefaultsRow FindByOPDefaultID(double OPDefaultID)
            {
                return (_PREFER_OperationDefaultsRow)Rows.Find(OPDefaultID);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new _PREFER_OperationDefaultsRow(builder);
            }
        }

        public class _PREFER_OperationDefaultsRow : DescriptorRow
        {
            internal _PREFER_OperationDefaultsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public double CurrentDefaultValue
            {
                get { return GetValue<double>("CurrentDefaultValue"); }
                set { SetValue("CurrentDefaultValue", value); }
            }

            /// <summary>
            /// CurrentDefaultValue may be null in a stored row. This check lets a caller tell that
            /// case apart before reading the double property.
            /// </summary>
            public bool IsCurrentDefaultValueNull()
            {
                return IsNull("CurrentDefaultValue");
            }
        }

        #endregion

        #region PREFER-VaporEmissionModels

        /// <summary>
        /// The vapor emission models allowed for an equipment field of an operation type.
        /// </summary>
        public class _PREFER_VaporEmissionModelsDataTable : DescriptorTable<_PREFER_VaporEmissionModelsRow>
        {
            public _PREFER_VaporEmissionModelsDataTable()
                : base("PREFER-VaporEmissionModels")
            {
                // The table has no primary key, so it accepts several rows with the same
                // OperationTypeID and EquipmentFieldTypeID.
                AddColumn("OperationTypeID", typeof(int));
                AddColumn("EquipmentFieldTypeID", typeof(int));
                AddColumn("AirEmissionModelID", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new _PREFER_VaporEmissionModelsRow(builder);
            }
        }

        public class _PREFER_VaporEmissionModelsRow : DescriptorRow
        {
            internal _PREFER_VaporEmissionModelsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Only AirEmissionModelID has a property on this row class; OperationTypeID and
            /// EquipmentFieldTypeID have none.
            /// </summary>
            public int AirEmissionModelID
            {
                get { return GetValue<int>("AirEmissionModelID"); }
                set { SetValue("AirEmissionModelID", value); }
            }
        }

        #endregion

        #region TblCommentLibrary

        public class TblCommentLibraryDataTable : DescriptorTable<TblCommentLibraryRow>
        {
            public TblCommentLibraryDataTable()
                : base("TblCommentLibrary")
            {
                // Only CommentTypeID is declared, and there is no key, so repeated IDs are
                // accepted. The sample project file inserts comment rows with 54 and 55 as their
                // first values.
                AddColumn("CommentTypeID", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TblCommentLibraryRow(builder);
            }
        }

        public class TblCommentLibraryRow : DescriptorRow
        {
            internal TblCommentLibraryRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int CommentTypeID
            {
                get { return GetValue<int>("CommentTypeID"); }
                set { SetValue("CommentTypeID", value); }
            }
        }

        #endregion

        #region PREFER-PhysicalPropertyModels

        public class _PREFER_PhysicalPropertyModelsDataTable : DescriptorTable<_PREFER_PhysicalPropertyModelsRow>
        {
            public _PREFER_PhysicalPropertyModelsDataTable()
                : base("PREFER-PhysicalPropertyModels")
            {
                // Both columns are strings and neither is a key, so the same property name may
                // appear in several rows.
                AddColumn("PhysicalProperty", typeof(string));
                AddColumn("ModelName", typeof(string));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new _PREFER_PhysicalPropertyModelsRow(builder);
            }
        }

        public class _PREFER_PhysicalPropertyModelsRow : DescriptorRow
        {
            internal _PREFER_PhysicalPropertyModelsRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string ModelName
            {
                get { return GetValue<string>("ModelName"); }
                set { SetValue("ModelName", value); }
            }
        }

        #endregion

        #region PREFER-DefaultECP

        /// <summary>
        /// The default emission control path of each equipment.
        /// </summary>
        public class _PREFER_DefaultECPDataTable : DescriptorTable<_PREFER_DefaultECPRow>
        {
            public _PREFER_DefaultECPDataTable()
                : base("PREFER-DefaultECP")
            {
                // Both columns are ints and neither is a key, so an EquipmentID may appear in more
                // than one row.
                AddColumn("EquipmentID", typeof(int));
                AddColumn("EmissionControlPathID", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new _PREFER_DefaultECPRow(builder);
            }
        }

        /// <summary>
        /// This row class gives properties to both of its columns. The other PREFER row classes
        /// here expose one column each, and PREFER-Models has no row class.
        /// </summary>
        public class _PREFER_DefaultECPRow : DescriptorRow
        {
            internal _PREFER_DefaultECPRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public int EquipmentID
            {
                get { return GetValue<int>("EquipmentID"); }
                set { SetValue("EquipmentID", value); }
            }

            public int EmissionControlPathID
            {
                get { return GetValue<int>("EmissionControlPathID"); }
                set { SetValue("EmissionControlPathID", value); }
            }
        }

        #endregion
    }
}

namespace BelneLia.BatchPlus.ABPDTableDescriptors.ProjectDataSetTableAdapters
{
    /// <summary>
    /// Reads the TblUOMSetDetail table, one UOM set at a time.
    /// </summary>
    public class TblUOMSetDetailTableAdapter : DescriptorTableAdapter
    {
        public TblUOMSetDetailTableAdapter()
            : base("TblUOMSetDetail")
        {
        }

        /// <summary>
        /// Fills the table with the rows whose UOMSetID equals the argument, bound to the single ?
        /// placeholder. Against the sample project file, UOMSetID 1 selects the row (1, 'Mass',
        /// 'kg').
        /// </summary>
        public int FillByUOMSetID(ProjectDataSet.TblUOMSetDetailDataTable dataTable, int UOMSetID)
        {
            return FillTable(dataTable, "UOMSetID = ?", UOMSetID);
        }
    }

    /// <summary>
    /// Adapter of the TblDefaultValues table; the program only sets its connection.
    /// </summary>
    public class TblDefaultValuesTableAdapter : DescriptorTableAdapter
    {
        public TblDefaultValuesTableAdapter()
            : base("TblDefaultValues")
        {
        }
    }

    /// <summary>
    /// Reads the PREFER-UnitsOfMeasureSet table.
    /// </summary>
    public class PREFER_UnitsOfMeasureSetTableAdapter : DescriptorTableAdapter<ProjectDataSet._PREFER_UnitsOfMeasureSetDataTable>
    {
        /// <summary>
        /// The square brackets quote the hyphenated name for SQL, where a bare hyphen would read as
        /// minus. The DataTable of this table is named without them.
        /// </summary>
        public PREFER_UnitsOfMeasureSetTableAdapter()
            : base("[PREFER-UnitsOfMeasureSet]")
        {
        }
    }

    /// <summary>
    /// Reads the PREFER-Models table.
    /// </summary>
    public class PREFER_ModelsTableAdapter : DescriptorTableAdapter<ProjectDataSet._PREFER_ModelsDataTable>
    {
        /// <summary>
        /// Bracketed for the same reason: the table name contains hyphens.
        /// </summary>
        public PREFER_ModelsTableAdapter()
            : base("[PREFER-Models]")
        {
        }
    }

    /// <summary>
    /// Reads the PREFER-OperationDefaults table.
    /// </summary>
    public class PREFER_OperationDefaultsTableAdapter : DescriptorTableAdapter<ProjectDataSet._PREFER_OperationDefaultsDataTable>
    {
        public PREFER_OperationDefaultsTableAdapter()
            : base("[PREFER-OperationDefaults]")
        {
        }
    }

    /// <summary>
    /// Reads the PREFER-VaporEmissionModels table.
    /// </summary>
    public class PREFER_VaporEmissionModelsTableAdapter : DescriptorTableAdapter<ProjectDataSet._PREFER_VaporEmissionModelsDataTable>
    {
        public PREFER_VaporEmissionModelsTableAdapter()
            : base("[PREFER-VaporEmissionModels]")
        {
        }
    }

    /// <summary>
    /// Reads the TblCommentLibrary table.
    /// </summary>
    public class TblCommentLibraryTableAdapter : DescriptorTableAdapter<ProjectDataSet.TblCommentLibraryDataTable>
    {
        /// <summary>
        /// No brackets are needed here, because the name has no hyphen.
        /// </summary>
        public TblCommentLibraryTableAdapter()
            : base("TblCommentLibrary")
        {
        }
    }

    /// <summary>
    /// Reads the PREFER-PhysicalPropertyModels table.
    /// </summary>
    public class PREFER_PhysicalPropertyModelsTableAdapter : DescriptorTableAdapter<ProjectDataSet._PREFER_PhysicalPropertyModelsDataTable>
    {
        public PREFER_PhysicalPropertyModelsTableAdapter()
            : base("[PREFER-PhysicalPropertyModels]")
        {
        }
    }

    /// <summary>
    /// Reads the PREFER-DefaultECP table.
    /// </summary>
    public class PREFER_DefaultECPTableAdapter : DescriptorTableAdapter<ProjectDataSet._PREFER_DefaultECPDataTable>
    {
        public PREFER_DefaultECPTableAdapter()
            : base("[PREFER-DefaultECP]")
        {
        }
    }
}
