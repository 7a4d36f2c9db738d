using System.Windows.Forms;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.ApplicationABPD
{
    /// <summary>
    /// A node of the process scheme shown to the user: the data element it stands for, its
    /// tooltip text, and the tooltip component that shows the text on the node's control.
    /// </summary>
    public class SchemeNode
    {
        /// <summary>
        /// dataElement and toolTip may be null: then TooltipManager keeps the text as it is, or
        /// only stores it.
        /// </summary>
        public SchemeNode(DataElement dataElement, ToolTip toolTip)
        {
            DataElement = dataElement;
            ToolTip = toolTip;
        }

        public DataElement DataElement { get; private set; }

        public string ToolTipText { get; set; }

        public ToolTip ToolTip { get; private set; }
    }
}
