namespace BelneLia.BatchPlus.Operations.Configuration
{
    /// <summary>
    /// The full paths of the databases of the open project, set by the program when a project
    /// and step are opened.
    /// </summary>
    public class ABPDProjectNamesLocations
    {
        public string FullPathProject { get; set; }
        public string FullPathStepDatabase { get; set; }
        public string FullPathMaterial { get; set; }
        public string FullPathEquipment { get; set; }
        public string FullPathOperationInstructions { get; set; }
        public string FullPathLanguageDatabase { get; set; }
    }
}
