/*
 * Validates an XML file against an XSD file and reports the outcome as a bool.
 */
namespace SidexisSlidaConfiguration {
    using System.Reflection;
    using System.Xml.Linq;
    using System.Xml.Schema;
    using log4net;

    public class SlidaConfigurationValidator {
        private static readonly ILog _logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);
        public static bool IsValidXml(string xmlFilePath, string xsdFilePath) {
            XDocument xDocument = XDocument.Load(xmlFilePath);
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            schemaSet.Add(null, xsdFilePath);
            bool result = true;
            // With a handler, Validate reports every schema error instead of throwing at the
            // first, so all messages are logged before false is returned. Malformed XML still
            // throws from Load.
            xDocument.Validate(schemaSet, (sender, e) => {
                result = false;
                _logger.Error(e.Message);
            });
            return result;
        }
    }
}
