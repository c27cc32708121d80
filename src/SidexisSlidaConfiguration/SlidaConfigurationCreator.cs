/*
 * Runs the whole sync: it validates the XML against the schema file, deserializes it, then writes
 * the mailbox settings and the partners into the ini files. Finally it asks SyncProvider to
 * propagate them. A failure at any step throws and skips all later steps.
 */
namespace SidexisSlidaConfiguration {
    using System;
    using System.IO;
    using System.Xml.Serialization;
    using SidexisSlidaConfiguration.Exceptions;
    using SidexisSlidaConfiguration.Serialized;
    using log4net;

    public class SlidaConfigurationCreator {
        public void SyncSlidaConfiguration(string xmlFileName) {
            CreateOrUpdateSlidaConfigurationInSifileDbIni(xmlFileName);
            var syncProvider = new SyncProvider();
            syncProvider.SynchToSidexis4();
        }

        private static void CreateOrUpdateSlidaConfigurationInSifileDbIni(string xmlFileName) {
            // The schema is expected beside the executable, regardless of the working directory.
            string xsdFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SidexisSlidaConfiguration.xsd");
            if (!SlidaConfigurationValidator.IsValidXml(xmlFileName, xsdFilePath)) {
                throw new ConfigValidationFailedException(string.Format("{0} does not match its schema", xmlFileName), (int) ErrorCode.ErrorInvalidData);
            }
            SlidaConfiguration configuration = DeserializeFromXml(xmlFileName);
            var mailboxCreator = new MailboxCreator();
            mailboxCreator.CreateNewOrUpdateMailbox(configuration);
            var partnerCreator = new CommunicationPartnerCreator();
            partnerCreator.CreateNewOrUpdatePartners(configuration);
        }

        private static SlidaConfiguration DeserializeFromXml(string xmlFileName) {
            XmlSerializer xml = new XmlSerializer(typeof(SlidaConfiguration));
            // FileMode.Open requires the file to exist and throws otherwise.
            FileStream fileStream = new FileStream(xmlFileName, FileMode.Open);
            SlidaConfiguration config = xml.Deserialize(fileStream) as SlidaConfiguration;
            fileStream.Close();
            return config;
        }

    }
}
