/*
 * Entry point that runs one sync of the configuration file and maps failures to the process exit
 * code.
 */
namespace SidexisSlidaConfiguration {
    using System;
    using System.Reflection;
    using SidexisSlidaConfiguration.Exceptions;
    using log4net;

    public class Program {
        private static readonly ILog _logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        public static void Main(string[] args) {
            SlidaConfigurationCreator slidaConfigurationCreator = new SlidaConfigurationCreator();
            try {
                _logger.Info("Starting app...");
                // The relative file name resolves against the current working directory, while the
                // schema is looked up next to the executable.
                slidaConfigurationCreator.SyncSlidaConfiguration("SidexisSlidaConfiguration.xml");
                _logger.Info("Closing app");
            } catch (CustomizedException e) {
                _logger.Error(e.Message, e);
                Environment.Exit(e.ErrorCode);
            } catch (Exception e) {
                _logger.Error(e.Message, e);
                Environment.Exit(1);
            }
        }
    }
}
