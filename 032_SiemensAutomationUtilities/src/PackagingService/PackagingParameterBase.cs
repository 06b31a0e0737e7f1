 using System;
 using Siemens.Automation.ComponentContracts;

 namespace Siemens.Automation.Utilities.PackagingService
 {
     [PublicUse]
     /// <summary>
     /// Base class for parameters used in the creation of a MetaPackage.
     /// </summary>
     public class PackagingParameterBase
    {
         /// <summary>
         /// Gets or sets whether the package is password protected.
         /// </summary>
         /// <value>
         /// True if password protected, otherwise false.
         /// </value>
        public Boolean IsPasswordProtected{get;set;}

        /// <summary>
        /// Gets or sets the package password.
        /// </summary>
        /// <value>
        /// String containing the password.
        /// </value>
        public String Password { get; set; }

        /// <summary>
        /// Gets or sets whether a dictionary is used for compression of specific text formats.
        /// </summary>
        /// <value>
        /// True if dictionary is used, otherwise false.
        /// </value>
        public Boolean IsDictionaryUsed { get; set; }

         /// <summary>
         /// Gets or sets specific text dictionary.
         /// </summary>
         /// <value>
         /// String containing the dictionary.
         /// </value>
        public String Dictionary { get; set; }

        /// <summary>
        /// Gets or sets whether the package is for writing.
        /// </summary>
        /// <value>
        /// <c>true</c> if package should be used for writing; otherwise, <c>false</c>.
        /// </value>
        public Boolean ForWriting { get; set; }

         /// <summary>
         /// Creates a new instance of <see cref="PackagingParameterBase"/>
         /// and initializes <see cref="IsPasswordProtected"/> to <c>False</c> and <see cref="IsDictionaryUsed"/> to <c>True</c>.
         /// </summary>
         public PackagingParameterBase()
        {
            // Dictionary compression is on by default. A package must be read with the same
            // IsDictionaryUsed and Dictionary it was written with. Password is ignored unless
            // IsPasswordProtected is set and Password is non-empty.
            IsPasswordProtected = false;
            IsDictionaryUsed = true;
        }
    }

}
