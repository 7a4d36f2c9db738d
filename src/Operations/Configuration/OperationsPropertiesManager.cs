using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using BelneLia.BatchPlus.Types;

namespace BelneLia.BatchPlus.Operations.Configuration
{
    /// <summary>
    /// The help texts of the data elements, read once from the embedded resource
    /// Operations.Configuration.OperationsProperties.xml:
    /// <code>
    ///   &lt;OperationsProperties&gt;
    ///     &lt;DataElement ID="100011" Help="..."/&gt;
    ///   &lt;/OperationsProperties&gt;
    /// </code>
    /// A help text belongs to an element type (ID), whatever the operation and group.
    /// </summary>
    public class OperationsPropertiesManager
    {
        private const string PropertiesLocation = "Operations.Configuration.OperationsProperties.xml";

        private static OperationsPropertiesManager operationsPropertiesManager;

        private Dictionary<int, string> helpTexts = new Dictionary<int, string>();

        private OperationsPropertiesManager()
        {
            using (Stream s = typeof(OperationsPropertiesManager).Assembly.GetManifestResourceStream(PropertiesLocation))
            {
                if (s == null)
                {
                    ErrorReporter.ErrorReporter.ReportError("OperationsPropertiesManager", ErrorReporter.ErrorLevel.Error, "Missing resource " + PropertiesLocation);
                    return;
                }
                XmlDocument doc = new XmlDocument();
                doc.Load(s);
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    int id;
                    if (element != null && element.Name == "DataElement" && int.TryParse(element.GetAttribute("ID"), out id))
                    {
                        helpTexts[id] = element.GetAttribute("Help");
                    }
                }
            }
        }

        public static OperationsPropertiesManager GetOperationsPropertiesManagerSingleton()
        {
            if (operationsPropertiesManager == null)
            {
                operationsPropertiesManager = new OperationsPropertiesManager();
            }
            return operationsPropertiesManager;
        }

        /// <summary>
        /// The help text of the element that encodedKey (any Key encoding) names; "" when there is
        /// none.
        /// </summary>
        public string GetDataElementHelpText(UInt64 encodedKey)
        {
            string help;
            if (helpTexts.TryGetValue(new Key(encodedKey).DataElementTypeID, out help))
            {
                return help;
            }
            return string.Empty;
        }
    }
}
