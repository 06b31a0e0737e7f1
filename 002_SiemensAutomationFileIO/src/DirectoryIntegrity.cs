using Siemens.Automation.ComponentContracts;

namespace Siemens.Automation.FileIO
{
    /// <summary>
    ///     Represents the result of checking the integrity of directory.
    /// </summary>
    [PublicUse]
    public sealed class DirectoryIntegrity
    {
        /// <summary>
        /// Each call makes a new instance; details are empty on success.
        /// </summary>
        public static DirectoryIntegrity Valid()
        {
            return new DirectoryIntegrity(true, string.Empty);
        }

        /// <summary>
        /// Details hold the text to show for the failure, one line per failed file when built by
        /// InstallationDirectory.
        /// </summary>
        public static DirectoryIntegrity Invalid(string details)
        {
            return new DirectoryIntegrity(false, details);
        }

        /// <summary>
        /// Private so results can only come from Valid or Invalid, keeping IsValid and Details
        /// consistent.
        /// </summary>
        private DirectoryIntegrity(bool isValid, string details)
        {
            IsValid = isValid;
            Details = details;
        }

        /// <summary>
        /// Indicates whether or not the integrity check passed.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Details of the integrity check.
        /// </summary>
        public string Details { get; private set; }
    }
}
