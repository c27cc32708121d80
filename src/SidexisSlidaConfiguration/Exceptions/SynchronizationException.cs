/*
 * Message falls back to a fixed text when no message or only whitespace was given. A given message
 * is kept only in this class's field, not passed to the base exception.
 */
namespace SidexisSlidaConfiguration.Exceptions {
    public class SynchronizationException : CustomizedException {
        private readonly string _message;

        public SynchronizationException(int errorCode) : base(errorCode) {
        }

        public SynchronizationException(string message, int errorCode) : base(errorCode) {
            _message = message;
        }

        public override string Message {
            get { 
                if (string.IsNullOrWhiteSpace(_message)) {
                    return "Synchronization to Sidexis 4 failed";
                }
                return _message;
            }
        }
    }
}
