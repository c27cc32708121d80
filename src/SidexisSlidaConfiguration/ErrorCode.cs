namespace SidexisSlidaConfiguration {
    /// <summary>
    /// Handle errorcodes the same Way like done in dll  
    /// </summary>
    public enum ErrorCode {
        /// <summary>
        /// These values become the process exit code through CustomizedException and Program.Main.
        /// </summary>
        ErrorInvalidData = 13,
        ErrorNotReady = 21,
        ErrorFileExists = 80,
        ErrorCannotMake = 82
    }
}
