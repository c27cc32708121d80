/*
 * After the ini files are written, triggers propagation by writing a fixed value under a fixed
 * key, but only when the ModulesPath option is non-empty.
 */
namespace SidexisSlidaConfiguration {
    using NetNGOptMan;
    using SidexisSlidaConfiguration.Exceptions;

    public class SyncProvider {
        private IOptionsManager _optMan;

        public SyncProvider() {
            _optMan = OptManHelper.GetOptMan();
        }

        public void SynchToSidexis4() {
            if (IsSidexis4Installed()) {
                int retVal = _optMan.SetOption(
                    "{4F7310B1-1C46-4A7E-95C8-32FCECE48034}",
                    "SyncSLIDASettingsToSidexis4"
                    );
                // A nonzero result throws SynchronizationException with ErrorCannotMake and its
                // default message, which Main turns into the exit code.
                if (retVal != 0) {
                    throw new SynchronizationException((int) ErrorCode.ErrorCannotMake);
                }
            }
        }

        private bool IsSidexis4Installed() {
            string modulesPath = _optMan.GetOption("ModulesPath", string.Empty);
            return modulesPath != string.Empty;
        }
    }
}
