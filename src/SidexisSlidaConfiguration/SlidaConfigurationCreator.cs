namespace SidexisSlidaConfiguration {
    using System.IO;
    using System.Xml.Serialization;
    using SidexisSlidaConfiguration.Serialized;
    using log4net;

    public class SlidaConfigurationCreator {
        public void SyncSlidaConfiguration(string xmlFileName) {
            CreateOrUpdateSlidaConfigurationInSifileDbIni(xmlFileName);
            var syncProvider = new SyncProvider();
            syncProvider.SynchToSidexis4();
        }

        private static void CreateOrUpdateSlidaConfigurationInSifileDbIni(string xmlFileName) {
            SlidaConfiguration configuration = DeserializeFromXml(xmlFileName);
            var mailboxCreator = new MailboxCreator();
            mailboxCreator.CreateNewOrUpdatePartner(configuration);
            var partnerCreator = new CommunicationPartnerCreator();
            partnerCreator.CreateNewOrUpdatePartners(configuration);
        }

        private static SlidaConfiguration DeserializeFromXml(string xmlFileName) {
            XmlSerializer xml = new XmlSerializer(typeof(SlidaConfiguration));
            FileStream fileStream = new FileStream(xmlFileName, FileMode.Open);
            SlidaConfiguration config = xml.Deserialize(fileStream) as SlidaConfiguration;
            fileStream.Close();
            return config;
        }

    }
}
