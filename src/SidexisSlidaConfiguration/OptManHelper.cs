/*
 * Creates a new options manager instance on each call, so each creator class and SyncProvider hold
 * their own.
 */
namespace SidexisSlidaConfiguration {
    using System;
    using System.Reflection;
    using NetNGOptMan;
    using SidexisSlidaConfiguration.Exceptions;
    using log4net;

    public class OptManHelper {
        private static readonly ILog _logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        public static IOptionsManager GetOptMan() {
            try {
                string typeName = Environment.GetEnvironmentVariable("SIDEXIS_OPTIONSMANAGER");
                // An environment variable can name a .NET type to use instead of the COM ProgID.
                // GetType with throwOnError throws when that type is missing, while an
                // unregistered ProgID gives null and so a null return.
                Type type = typeName != null ? Type.GetType(typeName, true) : Type.GetTypeFromProgID("SIDEXISNG.OptionsManager");
                if (type == null) {
                    return null;
                }
                return (IOptionsManager) Activator.CreateInstance(type);
            } catch (Exception e) {
                _logger.Error(e.Message);
                // Every creation failure becomes a CustomizedException with ErrorNotReady, which
                // Main turns into the exit code.
                throw new CustomizedException(e.Message, (int)ErrorCode.ErrorNotReady);
            }
        }
    }
}
