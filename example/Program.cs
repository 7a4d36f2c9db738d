/*
 * Runs one load, edit, save and reload round trip of an operation's stored values against freshly
 * made SQLite files, then reads one drop-down list. Main creates six database files through
 * Create, each from a schema script plus a few inserted rows. It collects their paths in one
 * ABPDProjectNamesLocations that every later call receives. Build makes a new operation whose
 * elements LoadDataValues then fills. The second Build and load after SaveDataValues work on a new
 * object, not on the edited one, so what is printed the second time comes from the step file.
 */
using System;
using System.Data;
using System.IO;
using BelneLia.BatchPlus.DataAccessLayer;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Operations.DynamicListManager;
using BelneLia.BatchPlus.Types;
using Mono.Data.Sqlite;

namespace Example
{
    /// <summary>
    /// Does the caller's part: makes a project's databases with a few sample rows, builds one
    /// operation as its dialog would, loads it, changes a value, saves it, loads it again and
    /// fills one drop-down list. Usage: Example.exe [folder]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Equals the OperationTypeID of the sample Operation row inserted below. It is also the
        /// second argument of every Key built in Build, Print and Main.
        /// </summary>
        private const int OperationType = 12;
        /// <summary>
        /// Equals the OperationID of the sample Operation row and the OperationID value (7) given
        /// to its TblGroupData row.
        /// </summary>
        private const int OperationInstance = 7;

        public static void Main(string[] args)
        {
            // With no argument, the files go into a new folder under the temp path, named with a
            // GUID in "N" form (32 hex digits, no dashes), so each run starts from an empty
            // folder. A folder given as argument is reused, and Create replaces the files in it.
            string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "backend-example-" + Guid.NewGuid().ToString("N"));
            // Does nothing when the folder already exists, which happens when a folder argument is
            // reused.
            Directory.CreateDirectory(folder);
            // The sample rows line up with each other. The Step row's InputUOMSetID 1 matches the
            // UOM set row (1, 'Mass', 'kg') and the PREFER set row. The group row holds 7 and
            // 200003, and both field rows have GroupID 1 and FieldTypeIDs 100101 and 100102, the
            // same numbers used as Key arguments in Build. The last four files get their schema
            // only.
            ABPDProjectNamesLocations paths = new ABPDProjectNamesLocations
            {
                FullPathProject = Create(folder, "Project",
                    "INSERT INTO TblUOMSetDetail VALUES (1, 'Mass', 'kg'); INSERT INTO [PREFER-UnitsOfMeasureSet] VALUES (1);" +
                    "INSERT INTO TblCommentLibrary VALUES (54, 'General'), (55, 'Safety');"),
                FullPathStepDatabase = Create(folder, "Step",
                    "INSERT INTO Step (StepID, PlantID, InputUOMSetID) VALUES (1, 10, 1);" +
                    "INSERT INTO Operation (OperationID, OperationTypeID, BatchPlusLabel) VALUES (7, 12, 'Charge water');" +
                    "INSERT INTO TblGroupData VALUES (1, 7, 200003, NULL, NULL);" +
                    "INSERT INTO TblFieldData (FieldID, GroupID, FieldTypeID, DoubleValue, StringValue, UOM) VALUES" +
                    " (1, 1, 100101, 2.5, NULL, 'g'), (2, 1, 100102, NULL, 'Water', NULL);"),
                FullPathMaterial = Create(folder, "Material", ""),
                FullPathEquipment = Create(folder, "Equipment", ""),
                FullPathLanguageDatabase = Create(folder, "Language", ""),
                FullPathOperationInstructions = Create(folder, "OperatingInstructions", "")
            };
            Console.WriteLine("Databases made in " + folder);

            // The same singleton instance loads, saves and loads again.
            OperationsDataManager odm = OperationsDataManager.GetOperationsDataManagerSingleton();
            DataOperation dop = Build(paths);
            odm.LoadDataValues(dop, paths);
            Print("Loaded", dop);

            // Finds the element by the EncodedKey of a Key built with the same arguments as in
            // Build. A change to those arguments has to be made in Build, Print and here together.
            DataElement amount = dop.DataElements[new Key("double", OperationType, 0, 200003, 100101).EncodedKey];
            amount.SetValue(3.75);
            amount.IsUserValue = true;
            odm.SaveDataValues(dop, paths);
            Console.WriteLine("Saved amount 3.75");

            DataOperation reloaded = Build(paths);
            odm.LoadDataValues(reloaded, paths);
            Print("Reloaded", reloaded);

            // The list is asked for by name, and the returned DataSet holds it as a table of that
            // same name. Each of its rows carries a DisplayNameColumn and a ValueColumn.
            DataTable comments = DynamicListManager.GetDynamicListManagerSingleton(paths, 1).GetList("InternalID:CommentTypeID", dop).Tables["InternalID:CommentTypeID"];
            Console.WriteLine("Comment types list:");
            foreach (DataRow row in comments.Rows)
            {
                Console.WriteLine("  " + row["DisplayNameColumn"] + " = " + row["ValueColumn"]);
            }
        }

        /// <summary>
        /// The operation's elements as its dialog builds them: an amount with its unit and a name.
        /// </summary>
        private static DataOperation Build(ABPDProjectNamesLocations paths)
        {
            // Each call gives a new operation holding no values until LoadDataValues runs on it.
            DataOperation dop = new DataOperation(OperationType, OperationInstance, 1, paths);
            // AddDataElement returns the new element, and AddUnitElement receives it together with
            // the list name "MassList". Print later reaches that unit element through
            // GetAssociatedUOMElement.
            dop.AddUnitElement(dop.AddDataElement(new Key("double", OperationType, 0, 200003, 100101)), "MassList");
            dop.AddDataElement(new Key("string", OperationType, 0, 200003, 100102));
            return dop;
        }

        private static void Print(string what, DataOperation dop)
        {
            DataElement amount = dop.DataElements[new Key("double", OperationType, 0, 200003, 100101).EncodedKey];
            DataElement name = dop.DataElements[new Key("string", OperationType, 0, 200003, 100102).EncodedKey];
            // Prints the name, then the amount, then the value of the amount's unit element.
            Console.WriteLine(what + ": name " + name.Value + ", amount " + amount.Value + " " + dop.GetAssociatedUOMElement(amount).Value);
        }

        private static string Create(string folder, string name, string rows)
        {
            string file = Path.Combine(folder, name + ".mdb");
            // File.Delete does nothing when the file is absent, so a first run and a rerun into
            // the same folder both begin with a new database.
            File.Delete(file);
            using (SqliteConnection cn = new SqliteConnection("Data Source=" + file))
            {
                cn.Open();
                // The script is read from Schema/<name>.sql under the application base directory,
                // so one script per database name must be deployed next to the executable.
                string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema", name + ".sql"));
                // Schema and rows run as one command text, so each insert runs after the CREATE
                // statements before it. An empty rows string leaves only the schema.
                using (SqliteCommand cmd = new SqliteCommand(schema + rows, cn))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            return file;
        }
    }
}
