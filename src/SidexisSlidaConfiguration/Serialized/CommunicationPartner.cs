/*
 * Holds one partner as read by XmlSerializer; with no attributes given, each property maps to an
 * element of the same name.
 */
namespace SidexisSlidaConfiguration.Serialized {
    public class CommunicationPartner {
        public string PartnerName { get; set; }
        public string MailboxFilename { get; set; }
        public bool IsAccounting { get; set; }
        public bool IsPatientDataBase { get; set; }
        public bool IsImageExchange { get; set; }
        public bool AutomaticallyReceivesCopy { get; set; }
        public bool ReportInternalIdIfExternalIsMissing { get; set; }
        public bool IntegratePatientNameInImageFileName { get; set; }
        public bool CanBeAccessedByProgramChange { get; set; }
        public string NameAndPathOfSoftware { get; set; }
        public string WindowClassName { get; set; }
        public string SlidaExportOption { get; set; }
        public string Slida3DExportFileFormatOption { get; set; }
        /// <summary>
        /// Nullable and string options stay null when their element is absent, and
        /// CommunicationPartnerCreator then leaves the stored setting unchanged. The plain bools
        /// default to false and are always written.
        /// </summary>
        public bool? ExportFileFormatFacescanObj { get; set; }
        public bool? EnableThirdPartyVolumeExport { get; set; }
        public string ThirdPartyVolumeExportProfileName { get; set; }
    }
}
