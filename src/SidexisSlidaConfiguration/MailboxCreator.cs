/*
 * Writes the input mailbox settings of the configuration into sifiledb.ini, plus one entry into
 * sidexis.ini, through the options manager. Each InMailbox setting is written only when present,
 * so missing values leave existing entries untouched, and a missing InMailbox writes nothing.
 * Failed writes are logged as warnings and do not throw, so CommunicationPartnerCreator still runs
 * afterwards.
 */
namespace SidexisSlidaConfiguration {
    using System.Reflection;
    using NetNGOptMan;
    using SidexisSlidaConfiguration.Serialized;
    using log4net;

    public class MailboxCreator {
        private readonly IOptionsManager _optMan;
        private static readonly ILog _logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        public MailboxCreator() {
            _optMan = OptManHelper.GetOptMan();
        }

        public void CreateNewOrUpdateMailbox(SlidaConfiguration slidaConfiguration) {
            var slidaInputMailbox = slidaConfiguration.InMailbox;
            if (slidaInputMailbox == null) {
                return;
            }

            // Setting a mailbox file first sets Net in the Location section to 1, then stores the
            // file in FromStation0.
            if (slidaInputMailbox.MailboxFile != null) {
                EnableSlidaInput();
                CreateOrUpdateFromStationSection(slidaInputMailbox.MailboxFile);
            }

            if (slidaInputMailbox.SingleOrderAccept != null) {
                CreateOrUpdateDialoguesSection(slidaInputMailbox.SingleOrderAccept.Value);
            }

            if (slidaInputMailbox.OrdersCanBeAcceptedHere != null) {
                CreateOrUpdateMultiStationsSection(slidaInputMailbox.OrdersCanBeAcceptedHere.Value);
            }

            if (slidaInputMailbox.AcceptOrdersAfterPatientLogin != null) {
                CreateOrUpdateEntryInSidexisIni(slidaInputMailbox.AcceptOrdersAfterPatientLogin.Value);
            }
        }

        private void EnableSlidaInput() {
            if (_optMan.SetOptionLong("sifiledb.ini/Location/Net", 1) != 0) {
                _logger.Warn("EnableSlidaInput: Sifiledb.ini [Location] Net could not be set!");
            }  
        }

        private void CreateOrUpdateFromStationSection(string filename) {
            // The input mailbox uses station number 0, below the partner stations from
            // CommunicationPartnerCreator, which start at 1.
            if (_optMan.SetOption("sifiledb.ini/FromStation0/File", filename) != 0) {
                _logger.Warn("CreateOrUpdateFromStationSection: Sifiledb.ini [FromStation0] File could not be set!");
            }  
        }

        private void CreateOrUpdateDialoguesSection(bool singleOrderAccept) {
            if (_optMan.SetOptionLong("sifiledb.ini/Dialogues/AutoSelectSingleReq", singleOrderAccept ? 1 : 0) != 0) {
                _logger.Warn("CreateOrUpdateDialoguesSection: Sifiledb.ini [Dialogues] AutoSelectSingleReq could not be set!");
            }
        }

        private void CreateOrUpdateMultiStationsSection(bool ordersCanBeAcceptedHere) {
            // SetRequest is set to 1 whatever the flag is; only GetRequest follows
            // ordersCanBeAcceptedHere.
            _optMan.SetOptionLong("sifiledb.ini/MultiStations/SetRequest", 1);
            if (_optMan.SetOptionLong("sifiledb.ini/MultiStations/GetRequest", ordersCanBeAcceptedHere ? 1 : 0) != 0) {
                _logger.Warn("CreateOrUpdateMultiStationsSection: Sifiledb.ini [MultiStations] GetRequest could not be set!");
            }
        }

        private void CreateOrUpdateEntryInSidexisIni(bool acceptOrdersAfterPatientLogin) {
            // The one setting here written to sidexis.ini instead of sifiledb.ini.
            if (_optMan.SetOptionLong("sidexis.ini/CONFIG/AutoGetTakeReq", acceptOrdersAfterPatientLogin ? 1 : 0) != 0) {
                _logger.Warn("CreateOrUpdateEntry: Sidexis.ini [Config] AutoGetTakeReq could not be set!");
            }
        }
    }
}
