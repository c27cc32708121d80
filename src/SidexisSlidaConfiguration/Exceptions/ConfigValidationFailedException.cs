/*
 * Schema validation failure whose Message returns the text given at construction; Main uses its
 * code as the exit code.
 */
namespace SidexisSlidaConfiguration.Exceptions {
    public class ConfigValidationFailedException : CustomizedException {
        private readonly string _message;

        public ConfigValidationFailedException(string message, int errorCode) : base(message, errorCode) {
            _message = message;
        }

        public override string Message {
            get { return _message; }
        }
    }
}
