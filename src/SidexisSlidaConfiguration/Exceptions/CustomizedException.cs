/*
 * Base exception carrying an integer code next to the message. Main catches this type and passes
 * ErrorCode to Environment.Exit as the process exit code.
 */
namespace SidexisSlidaConfiguration.Exceptions {
    using System;

    public class CustomizedException : Exception {
        private int _errorCode = 0;

        public CustomizedException(int errorCode) {
            _errorCode = errorCode;
        }

        public CustomizedException(string message, int errorCode) : base(message) {
            _errorCode = errorCode;
        }

        public int ErrorCode {
            get { return _errorCode; }
        }
    }
}
