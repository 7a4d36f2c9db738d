using System.Collections.Generic;
using BelneLia.BatchPlus.Operations.Configuration;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// The open project: one instance per project database path, holding the project's views of
    /// its other databases.
    /// </summary>
    public class Project
    {
        private static Dictionary<string, Project> projects = new Dictionary<string, Project>();

        private ABPDProjectNamesLocations location;
        private EquipmentManager equipmentManager;

        private Project(ABPDProjectNamesLocations abpdpnl)
        {
            location = abpdpnl;
        }

        /// <summary>
        /// Returns the project of abpdpnl.FullPathProject, made on first use with the database
        /// paths of that first call.
        /// </summary>
        public static Project GetProject(ABPDProjectNamesLocations abpdpnl)
        {
            Project project;
            if (!projects.TryGetValue(abpdpnl.FullPathProject, out project))
            {
                project = new Project(abpdpnl);
                projects.Add(abpdpnl.FullPathProject, project);
            }
            return project;
        }

        /// <summary>
        /// The equipment classes and actual equipment of the project's equipment database, read on
        /// first use.
        /// </summary>
        public EquipmentManager EquipmentManager
        {
            get
            {
                if (equipmentManager == null)
                {
                    equipmentManager = new EquipmentManager(location.FullPathEquipment);
                }
                return equipmentManager;
            }
        }
    }
}
