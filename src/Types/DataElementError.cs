//+===========================================================================
// FILE DESCRIPTION:  DataElementError, DataElementWarning
//                    validation messages of a data element's cell.
//===========================================================================+
namespace BelneLia.BatchPlus.Types
{
    /// <summary>
    /// A validation error of one cell of a data element.
    /// </summary>
    public class DataElementError
    {
        private readonly string message;

        public DataElementError(string message)
        {
            this.message = message;
        }

        public string Message
        {
            get { return message; }
        }
    }

    /// <summary>
    /// A validation warning of one cell of a data element.
    /// </summary>
    public class DataElementWarning
    {
        private readonly string message;

        public DataElementWarning(string message)
        {
            this.message = message;
        }

        public string Message
        {
            get { return message; }
        }
    }
}
