namespace Siemens.Automation.FileIO.Private.MetaPackage
{
    /// <summary>
    /// The defaults turn both password protection and the dictionary on; ForWriting stays false, so
    /// a default instance opens for reading.
    /// </summary>
    internal class MetaPackageParameter
    {
        internal MetaPackageParameter()
        {
            IsPasswordProtected = true;
            IsDictionaryUsed = true;
        }


        /// <summary>
        /// Gets or sets the value that indicates if the file is password protected.
        /// The default value is <c>true</c>.
        /// </summary>
        public bool IsPasswordProtected { get; set; }

        /// <summary>
        /// Gets or sets the password which is required to extract the package.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the value which indicates if a dictionary is used to compress text files (.xml, .txt, .config,.log) more efficiently.
        /// The default value is <c>true</c>
        /// </summary>
        public bool IsDictionaryUsed { get; set; }

        /// <summary>
        /// Gets or sets the dictionary which is used to compress text files more efficiently.
        /// </summary>
        public string Dictionary { get; set; }

        /// <summary>
        /// Gets or sets the value which indicates if the package is used for writing.
        /// </summary>
        public bool ForWriting { get; set; }



    }
}
