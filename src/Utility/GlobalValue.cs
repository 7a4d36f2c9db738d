namespace BelneLia.BatchPlus.Utility
{
    /// <summary>
    /// Settings the program shares between its parts for the whole process.
    /// </summary>
    public static class GlobalValue
    {
        /// <summary>
        /// While true, dialogs do not notify each other of changed lists (the stream dialogs are
        /// being changed by the program itself). False by default.
        /// </summary>
        public static bool NotUpdateStream { get; set; }
    }
}
