/*
 * Reads the equipment classes and actual equipment of one equipment database into two
 * dictionaries, all inside the constructor, over one read-only connection that is opened once and
 * closed in a finally block. Standard classes are read first and custom classes second, into the
 * same dictionary keyed by class ID. Equipment is read last, because each equipment row is kept
 * only when its class ID is already among the loaded classes. An OleDbException raised while
 * reading is handed to ErrorReporter.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// The equipment classes (standard and custom) and the actual equipment of one equipment
    /// database, read once when the manager is made.
    /// </summary>
    public class EquipmentManager
    {
        /// <summary>
        /// Compared without regard to case, so "continuous" or "CONTINUOUS" also marks a continuous
        /// class.
        /// </summary>
        private const string ContinuousProcess = "Continuous";

        /// <summary>
        /// Sorted by class ID, so enumerating TypeEquipments yields classes in ascending ID order.
        /// </summary>
        private SortedDictionary<long, TypeEquipment> typeEquipments = new SortedDictionary<long, TypeEquipment>();
        private Dictionary<long, ActualEquipment> equipment = new Dictionary<long, ActualEquipment>();

        internal EquipmentManager(string equipmentDatabasePath)
        {
            OleDbConnection connection = SQLCommandAdapter.CreateReadOnlyConnection(equipmentDatabasePath);
            try
            {
                connection.Open();
                // The order matters: custom classes are read after standard ones, so a custom
                // class with the same ID overwrites the standard one, and ReadEquipment must come
                // after both, since it drops equipment whose class has not been loaded yet.
                ReadEquipmentClasses(connection, "EquipmentClass");
                ReadEquipmentClasses(connection, "CustomEquipmentClass");
                ReadEquipment(connection);
            }
            catch (OleDbException e)
            {
                ErrorReporter.ErrorReporter.ReportError(ResourceKey.GetString("Database"), ErrorLevel.Error, e.ToString(), true, false, true);
            }
            finally
            {
                // Runs whether reading succeeds or fails; exceptions other than OleDbException are
                // not caught and still leave the constructor.
                connection.Close();
            }
        }

        /// <summary>
        /// Equipment classes by EquipmentClassID.
        /// </summary>
        public IDictionary<long, TypeEquipment> TypeEquipments
        {
            get { return typeEquipments; }
        }

        /// <summary>
        /// Actual equipment by ActualEquipmentID. Equipment whose class is not in TypeEquipments
        /// is left out.
        /// </summary>
        public IDictionary<long, ActualEquipment> Equipment
        {
            get { return equipment; }
        }

        /// <summary>
        /// EquipmentType 'Continuous' marks a continuous class; any other value, or none, a batch
        /// class.
        /// </summary>
        private void ReadEquipmentClasses(OleDbConnection connection, string tableName)
        {
            string[] columns = { "[EquipmentClassID]", "[EquipmentClassName]", "[EquipmentType]" };
            OleDbCommand command = new OleDbCommand(SQLHelper.CreateSelectSQL(tableName, columns), connection);
            using (OleDbDataReader reader = command.ExecuteReader())
            {
                int idOrdinal = reader.GetOrdinal("EquipmentClassID");
                int nameOrdinal = reader.GetOrdinal("EquipmentClassName");
                int typeOrdinal = reader.GetOrdinal("EquipmentType");
                while (reader.Read())
                {
                    // Convert.ToInt64 accepts whichever integer type the column returns; a DBNull
                    // ID would make it throw InvalidCastException.
                    long classID = Convert.ToInt64(reader.GetValue(idOrdinal));
                    // A missing class name becomes an empty string.
                    string className = reader.IsDBNull(nameOrdinal) ? string.Empty : reader.GetString(nameOrdinal);
                    TypeEquipmentProcess process = TypeEquipmentProcess.Batch;
                    if (!reader.IsDBNull(typeOrdinal) &&
                        string.Compare(reader.GetString(typeOrdinal), ContinuousProcess, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        process = TypeEquipmentProcess.Continuous;
                    }
                    // Assigning through the indexer means a repeated class ID keeps the row read
                    // last instead of throwing.
                    typeEquipments[classID] = new TypeEquipment(className, process);
                }
            }
        }

        private void ReadEquipment(OleDbConnection connection)
        {
            string[] columns = { "[ActualEquipmentID]", "[EquipmentClassID]" };
            OleDbCommand command = new OleDbCommand(SQLHelper.CreateSelectSQL("ActualEquipmentCommon", columns), connection);
            using (OleDbDataReader reader = command.ExecuteReader())
            {
                int idOrdinal = reader.GetOrdinal("ActualEquipmentID");
                int classOrdinal = reader.GetOrdinal("EquipmentClassID");
                while (reader.Read())
                {
                    // Equipment with no class is skipped before its ID is read.
                    if (reader.IsDBNull(classOrdinal))
                    {
                        continue;
                    }
                    long classID = Convert.ToInt64(reader.GetValue(classOrdinal));
                    TypeEquipment equipmentClass;
                    // Equipment whose class was not loaded is dropped; for example, equipment 7
                    // with class 99 is absent from Equipment when no class 99 was read.
                    if (typeEquipments.TryGetValue(classID, out equipmentClass))
                    {
                        long equipmentID = Convert.ToInt64(reader.GetValue(idOrdinal));
                        // The class object is shared, not copied: every piece of equipment of one
                        // class refers to the same TypeEquipment instance.
                        equipment[equipmentID] = new ActualEquipment(classID, equipmentClass);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One piece of actual equipment and its class.
    /// </summary>
    public class ActualEquipment
    {
        public ActualEquipment(long equipmentClassID, TypeEquipment equipmentClass)
        {
            EquipmentClassID = equipmentClassID;
            EquipmentClass = equipmentClass;
        }

        public long EquipmentClassID { get; private set; }

        public TypeEquipment EquipmentClass { get; private set; }
    }
}
