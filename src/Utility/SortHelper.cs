using System;
using System.Collections.Generic;

namespace BelneLia.BatchPlus.Utility
{
    /// <summary>
    /// The order of every pick list shown to the user.
    /// </summary>
    public static class SortHelper
    {
        public static IComparer<string> StringComparer
        {
            get { return System.StringComparer.CurrentCultureIgnoreCase; }
        }
    }
}
