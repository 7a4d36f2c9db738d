// Stand-in for the native host program that embeds .NET (ABPDUnmanagedInterface). The host is
// not part of this project: here no native host is present unless one hands in its callback.

namespace ABPDUnmanagedInterface
{
    /// <summary>
    /// The start-after constraints of an operation, one "name;value" item each.
    /// </summary>
    public class OpListStartAfterConstraints
    {
        public string[] comboItem;
    }

    /// <summary>
    /// What the native host answers on request of the library.
    /// </summary>
    public interface IABPDUnmanagedCallBack
    {
        OpListStartAfterConstraints GetStartAfterConstraintsList(int stepID, int operationID);
    }

    /// <summary>
    /// The link to the native host.
    /// </summary>
    public static class ABPDUnmanagedAccessManager
    {
        /// <summary>
        /// The host's callback; null while no native host is present. A host sets it once it has
        /// started the library.
        /// </summary>
        public static IABPDUnmanagedCallBack ABPDUnmanagedCallBack { get; set; }

        /// <summary>
        /// True when the library runs inside the native host, that is once a callback has been
        /// handed in.
        /// </summary>
        public static bool IsUnmanagedRuntimeEnvironment
        {
            get { return ABPDUnmanagedCallBack != null; }
        }
    }
}
