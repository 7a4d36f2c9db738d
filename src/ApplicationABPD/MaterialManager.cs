using System;
using System.Collections.Generic;
using System.Data.OleDb;
using BelneLia.BatchPlus.ErrorReporter;
using BelneLia.BatchPlus.Operations.Configuration;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// The materials and utilities of one material database with their properties, read once
    /// when the manager is made. One manager per material database path.
    /// </summary>
    public class MaterialManager
    {
        private static Dictionary<string, MaterialManager> managers = new Dictionary<string, MaterialManager>();

        private Dictionary<long, MaterialBase> materials = new Dictionary<long, MaterialBase>();

        private MaterialManager(string materialDatabasePath)
        {
            OleDbConnection connection = SQLCommandAdapter.CreateReadOnlyConnection(materialDatabasePath);
            try
            {
                connection.Open();
                ReadMaterials(connection);
                ReadUtilities(connection);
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

        public static MaterialManager GetMaterialManager(ABPDProjectNamesLocations abpdpnl)
        {
            MaterialManager manager;
            if (!managers.TryGetValue(abpdpnl.FullPathMaterial, out manager))
            {
                manager = new MaterialManager(abpdpnl.FullPathMaterial);
                managers.Add(abpdpnl.FullPathMaterial, manager);
            }
            return manager;
        }

        /// <summary>
        /// Materials by MaterialID and utilities (Types.Utility) by UtilityID; the two share one
        /// ID space, and a utility replaces a material of the same ID.
        /// </summary>
        public IDictionary<long, MaterialBase> Materials
        {
            get { return materials; }
        }

        /// <summary>
        /// A material's Phase column becomes its PropertyType.Phase property, as stored (e.g. "Gas").
        /// </summary>
        private void ReadMaterials(OleDbConnection connection)
        {
            string[] columns = { "[MaterialID]", "[Phase]" };
            OleDbCommand command = new OleDbCommand(SQLHelper.CreateSelectSQL("ActualMaterialCommon", columns), connection);
            using (OleDbDataReader reader = command.ExecuteReader())
            {
                int idOrdinal = reader.GetOrdinal("MaterialID");
                int phaseOrdinal = reader.GetOrdinal("Phase");
                while (reader.Read())
                {
                    MaterialBase material = new MaterialBase();
                    if (!reader.IsDBNull(phaseOrdinal))
                    {
                        material.Properties[(long)PropertyType.Phase] = new MaterialProperty(reader.GetString(phaseOrdinal));
                    }
                    materials[Convert.ToInt64(reader.GetValue(idOrdinal))] = material;
                }
            }
        }

        /// <summary>
        /// A utility whose PseudocomponentID names no material gets an empty material (no
        /// properties) as its pseudocomponent.
        /// </summary>
        private void ReadUtilities(OleDbConnection connection)
        {
            string[] columns = { "[UtilityID]", "[PseudocomponentID]" };
            OleDbCommand command = new OleDbCommand(SQLHelper.CreateSelectSQL("Utility", columns), connection);
            List<KeyValuePair<long, MaterialBase>> utilities = new List<KeyValuePair<long, MaterialBase>>();
            using (OleDbDataReader reader = command.ExecuteReader())
            {
                int idOrdinal = reader.GetOrdinal("UtilityID");
                int pseudocomponentOrdinal = reader.GetOrdinal("PseudocomponentID");
                while (reader.Read())
                {
                    MaterialBase pseudocomponent = null;
                    if (!reader.IsDBNull(pseudocomponentOrdinal))
                    {
                        materials.TryGetValue(Convert.ToInt64(reader.GetValue(pseudocomponentOrdinal)), out pseudocomponent);
                    }
                    Types.Utility utility = new Types.Utility(pseudocomponent ?? new MaterialBase());
                    utilities.Add(new KeyValuePair<long, MaterialBase>(Convert.ToInt64(reader.GetValue(idOrdinal)), utility));
                }
            }
            // Added after reading, so a pseudocomponent is always looked up among the materials.
            foreach (KeyValuePair<long, MaterialBase> utility in utilities)
            {
                materials[utility.Key] = utility.Value;
            }
        }
    }
}
