using System;
using System.Collections.Generic;
using System.Data.OleDb;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// The streams of one step, read from the step database when the manager is made. One manager
    /// per step database path and step.
    /// </summary>
    public class StreamManager
    {
        private static Dictionary<string, StreamManager> managers = new Dictionary<string, StreamManager>();

        private List<string> streamNames = new List<string>();

        private StreamManager(string stepDatabasePath, long stepID)
        {
            OleDbConnection connection = SQLCommandAdapter.CreateReadOnlyConnection(stepDatabasePath);
            try
            {
                connection.Open();
                OleDbCommand command = new OleDbCommand(
                    "SELECT [StreamName], [SourceEquipmentID], [DestinationEquipmentID], [DestinationIsSink] FROM [Stream] WHERE [StepID] = ? ORDER BY [StreamName]",
                    connection);
                command.Parameters.AddWithValue("StepID", stepID);
                using (OleDbDataReader reader = command.ExecuteReader())
                {
                    int nameOrdinal = reader.GetOrdinal("StreamName");
                    int sourceOrdinal = reader.GetOrdinal("SourceEquipmentID");
                    int destinationOrdinal = reader.GetOrdinal("DestinationEquipmentID");
                    int sinkOrdinal = reader.GetOrdinal("DestinationIsSink");
                    while (reader.Read())
                    {
                        if (reader.IsDBNull(nameOrdinal))
                        {
                            continue;
                        }
                        // A stream into a sink of its own equipment unit stays inside the unit.
                        bool toSink = !reader.IsDBNull(sinkOrdinal) && Convert.ToBoolean(reader.GetValue(sinkOrdinal));
                        bool sameUnit = !reader.IsDBNull(sourceOrdinal) && !reader.IsDBNull(destinationOrdinal) &&
                            Convert.ToInt64(reader.GetValue(sourceOrdinal)) == Convert.ToInt64(reader.GetValue(destinationOrdinal));
                        if (toSink && sameUnit)
                        {
                            continue;
                        }
                        streamNames.Add(reader.GetString(nameOrdinal));
                    }
                }
            }
            catch (OleDbException e)
            {
                ErrorReporter.ErrorReporter.ReportError(ResourceKey.GetString("Database"), ErrorLevel.Error, e.ToString(), true, false, true);
            }
            finally
            {
                connection.Close();
            }
        }

        public static StreamManager GetStreamManager(ABPDProjectNamesLocations abpdpnl, long stepID)
        {
            string managerKey = abpdpnl.FullPathStepDatabase + "|" + stepID;
            StreamManager manager;
            if (!managers.TryGetValue(managerKey, out manager))
            {
                manager = new StreamManager(abpdpnl.FullPathStepDatabase, stepID);
                managers.Add(managerKey, manager);
            }
            return manager;
        }

        /// <summary>
        /// Names of the streams that leave the step, except those going to a sink within the same
        /// equipment unit, in name order. The list is the manager's own, not a copy.
        /// </summary>
        public List<string> StreamNames
        {
            get { return streamNames; }
        }
    }
}
