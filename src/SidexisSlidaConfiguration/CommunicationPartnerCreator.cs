/*
 * Writes each communication partner from a deserialized configuration into sifiledb.ini through
 * the options manager. For each partner it first rejects a mailbox filename already held by a
 * ToStation section whose station is registered under a different name. It then either rewrites
 * the File entry of the station already registered for that name, or allocates the next free
 * station number. Finally it writes the partner's own section and the shared OfficeManagement
 * flags. Station 1 uses the key OffManName, and station N above 1 uses OffManNameN.
 */
namespace SidexisSlidaConfiguration {
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Xml;
    using NetNGOptMan;
    using SidexisSlidaConfiguration.Exceptions;
    using SidexisSlidaConfiguration.Serialized;
    using log4net;

    public class CommunicationPartnerCreator {
        /// <summary>
        /// Obtained once in the constructor from OptManHelper.GetOptMan and used for every read and
        /// write below.
        /// </summary>
        private readonly IOptionsManager _optMan;
        private static readonly ILog _logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Prefix of the per-station sections; the text after it is parsed as the station number,
        /// e.g. ToStation12 gives 12.
        /// </summary>
        private const string RelevantSectionKey = "ToStation";

        public CommunicationPartnerCreator() {
            _optMan = OptManHelper.GetOptMan();
        }

        /// <summary>
        /// Partners are handled in list order; if one throws, the partners before it stay written
        /// and the rest are skipped. An empty list still sets the OffManConnected flag.
        /// </summary>
        public void CreateNewOrUpdatePartners(SlidaConfiguration slidaConfiguration) {
            EnableCommunicationPartners();
            var partners = slidaConfiguration.CommunicationPartners;


            foreach (var partner in partners) {
                CreateNewOrUpdatePartner(partner);
            }
        }

        private void EnableCommunicationPartners() {
            // A nonzero result is only logged, so processing continues even if the flag was not
            // written.
            if (_optMan.SetOptionLong("sifiledb.ini/OfficeManagement/OffManConnected", 1) != 0) {
                _logger.Warn("EnableCommunicationPartners: Sifiledb.ini [OfficeManagement] OffManConnected could not be created!");
            }
        }

        private void CreateNewOrUpdatePartner(CommunicationPartner communicationPartner) {
            // The duplicate check runs before anything is written for this partner, so a rejected
            // partner leaves sifiledb.ini unchanged.
            if (MailboxFilenameAlreadyExistsAndPartnernameNewInSifileDbIni(communicationPartner.MailboxFilename, communicationPartner.PartnerName)) {
                throw new MailboxFileAlreadyExistsException(communicationPartner.MailboxFilename, (int) ErrorCode.ErrorFileExists);
            }

            // A partner counts as existing when a section with exactly its name, ignoring case,
            // exists. Because CreateOrUpdatePartnerSection writes such a section, a partner
            // created on one run takes this update path on the next.
            if (IsUpdateCase(communicationPartner.PartnerName)) {
                UpdateToStationSection(communicationPartner.PartnerName, communicationPartner.MailboxFilename);
                _logger.Info(String.Format("Updating partner {0}, mailbox {1}", communicationPartner.PartnerName, communicationPartner.MailboxFilename));
            } else {
                // The same number is used for the ToStationN section and for the matching
                // OffManName entry, which is how GetNumberOfStation later finds the station again
                // by name.
                int latestNumber = GetNextUsablePartnerNumber();
                CreateToStationSection(communicationPartner.MailboxFilename, latestNumber);
                CreateEntryInOfficeManagement(latestNumber, communicationPartner.PartnerName);
                _logger.Info(String.Format("Creating partner {0}, mailbox {1}", communicationPartner.PartnerName, communicationPartner.MailboxFilename));
            }
            // Runs in both the update and the create path.
            CreateOrUpdatePartnerSection(communicationPartner);
        }

        private bool CreateToStationSection(string fileName, int latestNumber) {
            // Stores the mailbox filename as key File of section ToStationN, e.g. number 4 gives
            // sifiledb.ini/ToStation4/File; returns true only on result 0.
            int error = _optMan.SetOption("sifiledb.ini/ToStation" + latestNumber + "/File", fileName);
            return error == 0;
        }

        /// <summary>
        /// Returns true only when some ToStation section already points at this filename (ignoring
        /// case) and the OffManName entry for that station holds a different partner name. The same
        /// filename under the same name is allowed, so an update can rewrite it. Sections whose
        /// suffix is not an integer are skipped.
        /// </summary>
        private bool MailboxFilenameAlreadyExistsAndPartnernameNewInSifileDbIni(string filename, string partnername)
        {
            // alle sections der sifiledb.ini holen
            string foundSectionNames = _optMan.GetSectionNames("sifiledb.ini");
            // Section names arrive as one newline-separated string; empty pieces do not match the
            // prefix and are ignored.
            string[] sectionNames = foundSectionNames.Split(new[] { "\n" }, StringSplitOptions.None);
            foreach (string sectionName in sectionNames)
            {
                if (sectionName.StartsWith(RelevantSectionKey, StringComparison.OrdinalIgnoreCase))
                {
                    string existingSlidaInputFilename = _optMan.GetOption("sifiledb.ini/" + sectionName + "/File", string.Empty);
                    if (filename.Equals(existingSlidaInputFilename, StringComparison.OrdinalIgnoreCase))
                    {
                        // check ob Partnername abweicht, den Rest vom Namen holen un die entsprechende Stelle im OffManName auslesen
                        string stationnumberString = sectionName.Substring(RelevantSectionKey.Length);
                        int stationnumberInt = -1;

                        if (int.TryParse(stationnumberString, out stationnumberInt))
                        {
                            string validationoption = "sifiledb.ini/OfficeManagement/OffManName";
                            // Station 1 maps to OffManName with no suffix; e.g. ToStation3 is
                            // checked against OffManName3.
                            if (stationnumberInt > 1)
                            {
                                validationoption += stationnumberInt;
                            }
                            string existingPartnername = _optMan.GetOption(validationoption, string.Empty);
                            // An empty OffManName entry also differs from a non-empty partner
                            // name, so a filename held by an unnamed station is reported as taken.
                            if (!existingPartnername.Equals(partnername, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Registers the partner name for station latestNumber using the same suffix rule; numbers
        /// below 1 write nothing and return false.
        /// </summary>
        private bool CreateEntryInOfficeManagement(int latestNumber, string partnerName) {
            var optionPath = "sifiledb.ini/OfficeManagement/OffManName";
            if (latestNumber < 1) {
                return false;
            }
            if (latestNumber > 1) {
                optionPath += latestNumber;
            }
            return _optMan.SetOption(optionPath, partnerName) == 0;
        }

        private void CreateOrUpdatePartnerSection(CommunicationPartner communicationPartner) {
            // The partner's own section is named after PartnerName; each flag is written as 1 or
            // 0, and the program path and window class are written as strings.
            string sectionPath = "sifiledb.ini/" + communicationPartner.PartnerName + "/";

            _optMan.SetOptionLong(sectionPath + "MakesMoney", communicationPartner.IsAccounting ? 1 : 0);
            _optMan.SetOptionLong(sectionPath + "HasPatient", communicationPartner.IsPatientDataBase ? 1 : 0);
            _optMan.SetOptionLong(sectionPath + "Analyst", communicationPartner.IsImageExchange ? 1 : 0);
            _optMan.SetOptionLong(sectionPath + "AutoMailNew", communicationPartner.AutomaticallyReceivesCopy ? 1 : 0);
            _optMan.SetOptionLong(sectionPath + "UseAlsoManualID", communicationPartner.ReportInternalIdIfExternalIsMissing ? 1 : 0);
            _optMan.SetOptionLong(sectionPath + "PatientInFilename", communicationPartner.IntegratePatientNameInImageFileName ? 1 : 0);
            _optMan.SetOptionLong(sectionPath + "TaskSwitch", communicationPartner.CanBeAccessedByProgramChange ? 1 : 0);
            _optMan.SetOption(sectionPath + "TaskPath", communicationPartner.NameAndPathOfSoftware);
            _optMan.SetOption(sectionPath + "WndClass", communicationPartner.WindowClassName);
            
            // AutoMailState is only ever set to 1 here; a false flag leaves any existing value in
            // place.
            if (communicationPartner.AutomaticallyReceivesCopy) {
                _optMan.SetOptionLong(sectionPath + "AutoMailState", 1);
            }

            // The 3D-related keys are written only when Supports3DOptions agrees, and each one
            // only when its value is non-null, so an absent XML element keeps the stored setting.
            if (Supports3DOptions()) {
                if (communicationPartner.SlidaExportOption != null) {
                    _optMan.SetOption(sectionPath + "ReceiveVolume", communicationPartner.SlidaExportOption);
                }

                if (communicationPartner.Slida3DExportFileFormatOption != null) {
                    _optMan.SetOption(sectionPath + "DICOMDIR", communicationPartner.Slida3DExportFileFormatOption);
                }

                if (communicationPartner.ExportFileFormatFacescanObj != null) {
                    _optMan.SetOptionLong(sectionPath + "FaceScan", communicationPartner.ExportFileFormatFacescanObj.Value ? 1 : 0);
                }

                if (communicationPartner.EnableThirdPartyVolumeExport != null) {
                    _optMan.SetOptionLong(sectionPath + "ExternalManufacturer", communicationPartner.EnableThirdPartyVolumeExport.Value ? 1 : 0);
                }

                if (communicationPartner.ThirdPartyVolumeExportProfileName != null) {
                    _optMan.SetOption(sectionPath + "ExternalManufacturerProfile", communicationPartner.ThirdPartyVolumeExportProfileName);
                }
            }

            // These OfficeManagement flags are shared by all partners, and this method only raises
            // them to 1. One partner with a flag therefore keeps it set regardless of the others.
            sectionPath = "sifiledb.ini/OfficeManagement/";
            if (communicationPartner.IsAccounting) {
                _optMan.SetOptionLong(sectionPath + "OffManMakesMoney", 1);
            }

            if (communicationPartner.IsPatientDataBase) {
                _optMan.SetOptionLong(sectionPath + "OffManHasPatient", 1);
            }

            if (communicationPartner.IsImageExchange) {
                _optMan.SetOptionLong(sectionPath + "OffManAnalyst", 1);
            }

            if (communicationPartner.AutomaticallyReceivesCopy) {
                _optMan.SetOptionLong(sectionPath + "OffManAutoMailState1", 1);
            }

            if (communicationPartner.CanBeAccessedByProgramChange) {
                _optMan.SetOptionLong(sectionPath + "OffManTaskSwitch", 1);
            }
        }

        /// <summary>
        /// Returns true when IsSidexis4Installed is false. Otherwise it reads the SidexisInfo
        /// option as XML and compares the numeric version attribute of the SIDEXISINFO root against
        /// 9.2. Any exception, such as from an empty or malformed XML string, yields false.
        /// </summary>
        private bool Supports3DOptions() {
            try {
                if (!IsSidexis4Installed()) {
                    return true;
                }
                string sidexisInfo = _optMan.GetOption("SidexisInfo", "");
                var xmlDocument = new XmlDocument();
                // A null resolver keeps LoadXml from fetching external resources, such as DTDs
                // referenced by the option text.
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(sidexisInfo);
                var node = xmlDocument.SelectSingleNode("SIDEXISINFO/@version");
                if (node == null)
                    return false;
                double versionOfSidexis;
                // Only digits and a decimal point are accepted, read with the invariant culture; a
                // failed parse leaves 0, which fails the check. E.g. "9.2" or "10" give true,
                // "9.1" gives false.
                double.TryParse(node.Value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out versionOfSidexis);
                if (versionOfSidexis >= 9.2)
                    return true;
                return false;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Scans all ToStationN sections and returns one past the highest N, or 1 when there are
        /// none. E.g. ToStation1, ToStation2 and ToStation5 give 6; non-numeric suffixes are
        /// ignored.
        /// </summary>
        private int GetNextUsablePartnerNumber() {
            // alle sections der sifiledb.ini holen
            string foundSectionNames = _optMan.GetSectionNames("sifiledb.ini");
            string[] sectionNames = foundSectionNames.Split(new[] { "\n" }, StringSplitOptions.None);
            int latestPartnerNumber = 0;
            foreach (string sectionName in sectionNames) {
                if (sectionName.StartsWith(RelevantSectionKey, StringComparison.OrdinalIgnoreCase)) {
                    string stationnumberString = sectionName.Substring(RelevantSectionKey.Length);
                    int stationnumberInt = -1;
                    if (int.TryParse(stationnumberString, out stationnumberInt)) {
                        if (latestPartnerNumber < stationnumberInt) {
                            latestPartnerNumber = stationnumberInt;
                        }
                    }
                }
            }
            latestPartnerNumber++;
            // Number 36 is skipped: a highest existing station of 35 yields 37.
            if (latestPartnerNumber == 36) {
                latestPartnerNumber++;
            }
            return latestPartnerNumber;
        }

        private bool IsUpdateCase(string partnerName) {
            // alle sections der sifiledb.ini holen
            string foundSectionNames = _optMan.GetSectionNames("sifiledb.ini");
            string[] sectionNames = foundSectionNames.Split(new[] { "\n" }, StringSplitOptions.None);
            foreach (string sectionName in sectionNames) {
                // Compares against every section name in the file, not only partner sections.
                if (partnerName.Equals(sectionName, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Finds the station registered for partnerName by checking OffManName for station 1, then
        /// OffManName2 up to OffManNameN, where N is the highest ToStation number. Returns 0 when
        /// not found, when OffManName is empty or blank, or when no ToStation section exists.
        /// </summary>
        private int GetNumberOfStation(string partnerName) {
            int latestPartnerNumber = GetNextUsablePartnerNumber() - 1;
            string offManName = _optMan.GetOption("sifiledb.ini/OfficeManagement/OffManName", string.Empty);
            // An empty first entry ends the search at once, even if later numbered entries exist.
            if (string.IsNullOrWhiteSpace(offManName) || latestPartnerNumber <= 0) {
                return 0;
            }
            if (offManName.Equals(partnerName, StringComparison.OrdinalIgnoreCase)) {
                return 1;
            }
            // When the highest station is 35, GetNextUsablePartnerNumber returns 37, so this loop
            // runs up to 36.
            for (int i = 2; i <= latestPartnerNumber; i++) {
                offManName = _optMan.GetOption("sifiledb.ini/OfficeManagement/OffManName" + i, string.Empty);
                if (offManName.Equals(partnerName, StringComparison.OrdinalIgnoreCase)) {
                    return i;
                }
            }
            return 0;
        }

        private void UpdateToStationSection(string partnerName, string mailboxFilename) {
            int stationNumberToBeUpdated = GetNumberOfStation(partnerName);
            // When no station is found for the name, no ToStation section is written; the caller
            // still rewrites the partner section.
            if (stationNumberToBeUpdated > 0) {
                CreateToStationSection(mailboxFilename, stationNumberToBeUpdated);
            }
        }

        private bool IsSidexis4Installed() {
            // Any non-empty ModulesPath option counts as installed; this decides which branch
            // Supports3DOptions takes.
            string modulesPath = _optMan.GetOption("ModulesPath", string.Empty);
            return modulesPath != string.Empty;
        }
    }
}
