namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using Siemens.Automation.CommonTrace.Global;

    /// <summary>
    /// The class HierarchyName represents a class name including extension. The class name and the extension are separated by an '@'.
    /// </summary>
    internal class HierarchyName
    {
        /// <summary>
        /// This separator is used to split the class name from the assembly extension in a hierarchy name.
        /// </summary>
        public const char SeparatorBetweenClassAndAssembly = '@';

        /// <summary>
        /// The name space separator is the standard separator for each extension that is put in the Trace Format.
        /// </summary>
        public const char NamespaceSeparator = '.';

        /// <summary>
        /// The simple class name is stored in this attribute.
        /// </summary>
        private string m_ClassName;

        /// <summary>
        /// The component name is stored in this attribute.
        /// </summary>
        private string m_ComponentName;

        /// <summary>
        /// The assembly information is stored in this attribute.
        /// </summary>
        private string m_AssemblyInformation;

        /// <summary>
        /// The full class name is stored in this attribute.
        /// </summary>
        private string m_HierarchyName;

        /// <summary>
        /// Initializes a new instance of the class HierarchyName with the default visibility. To prevent the usage of this constructor,
        /// the access is set to private.
        /// </summary>
        private HierarchyName()
        {
        }

        /// <summary>
        /// Initializes a new instance of the class HierarchyName with the class name and the assembly information.
        /// </summary>
        /// <param name="className">The name of the class. This parameter cannot be null or empty.</param>
        /// <param name="assemblyInformation">The assembly information. This parameter can be null or empty. No checks are done in this constructor if the
        /// assembly information is valid.</param>
        public HierarchyName(string className, string assemblyInformation)
            : this()
        {
            // Null and empty are rejected separately so that a null name raises
            // ArgumentNullException while an empty one raises ArgumentException.
            if (className == null)
            {
                throw new ArgumentNullException("className");
            }

            if (className.Length == 0)
            {
                throw new ArgumentException("The input parameter 'className' is empty.");
            }

            // A name that already holds the '@' separator would produce a hierarchy name with two
            // separators, so only simple class names are accepted here.
            if (className.IndexOf(HierarchyName.SeparatorBetweenClassAndAssembly) > -1)
            {
                throw new ArgumentException(string.Format(GlobalConstants.DefaultFormatProvider, "The input parameter 'className' is not a simple class name. It contains an assembly extension. ('{0}')", className));
            }

            // Only one trailing dot is removed, so "A.B." becomes "A.B" but "A.B.." becomes
            // "A.B.".
            if (className[className.Length - 1] == '.')
            {
                className = className.Remove(className.Length - 1, 1);
            }

            if (!string.IsNullOrEmpty(assemblyInformation))
            {
                // The hierarchy name carries the hash of the assembly information rather than its
                // text, so "Foo" with any non-empty information becomes "Foo@" followed by a
                // signed integer that may start with '-'.
                int hash = assemblyInformation.GetHashCode();
                this.m_ClassName = className;
                this.m_AssemblyInformation = assemblyInformation;
                this.m_HierarchyName = this.m_ClassName + HierarchyName.SeparatorBetweenClassAndAssembly + hash;
            }
            else
            {
                // Without assembly information the hierarchy name is the class name itself, and
                // AssemblyInformation stays null.
                this.m_HierarchyName = this.m_ClassName = className;
            }
        }
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the class HierarchyName with the component name, the class name and the assembly information.
        /// </summary>
        /// <param name="componentName">Thet name of the tracing component. This parameter cannot be null or empty.</param>
        /// <param name="className">The name of the class. This parameter cannot be null or empty. </param>
        /// <param name="assemblyInformation">The assembly information. This parameter can be null or empty. No checks are done in this constructor if the
        /// assembly information is valid.</param>
        /// <exception cref="ArgumentException">The parameter componentName is null or empty. -or- The parameter className is null or empty.</exception>
        public HierarchyName(string componentName, string className, string assemblyInformation)
            : this()
        {
            // Unlike the two-argument constructor, both null and empty raise ArgumentException,
            // and a class name holding '@' is not rejected.
            if (string.IsNullOrEmpty(componentName))
            {
                throw new ArgumentException(@"The parameter componentName is null or empty", "componentName");
            }

            if (string.IsNullOrEmpty(className))
            {
                throw new ArgumentException(@"The parameter className is null or empty", "className");
            }

            // ComponentName is set only by this constructor, so for an instance built with two
            // arguments it stays null.
            this.m_ComponentName = componentName;

            if (className[className.Length - 1] == '.')
            {
                className = className.Remove(className.Length - 1, 1);
            }

            if (!string.IsNullOrEmpty(assemblyInformation))
            {
                int hash = assemblyInformation.GetHashCode();
                this.m_ClassName = className;
                this.m_AssemblyInformation = assemblyInformation;
                this.m_HierarchyName = this.m_ClassName + HierarchyName.SeparatorBetweenClassAndAssembly + hash;
            }
            else
            {
                this.m_HierarchyName = this.m_ClassName = className;
            }
        }

        /// <summary>
        /// Gets the simple class name.
        /// </summary>
        /// <value>The simple class name.</value>
        public string ClassName
        {
            get
            {
                return this.m_ClassName;
            }
        }

        /// <summary>
        /// Gets the information about the used assembly.
        /// </summary>
        /// <value>The information about the used assembly.</value>
        public string AssemblyInformation
        {
            get
            {
                return this.m_AssemblyInformation;
            }
        }

        /// <summary>
        /// Gets the name of the tracing component.
        /// </summary>
        /// <value>The name of the tracing component.</value>
        public string ComponentName
        {
            get
            {
                return this.m_ComponentName;
            }
        }

        /// <summary>
        /// Gets the full hierarchy name.
        /// </summary>
        /// <value>The full hierarchy name.</value>
        public string FullHierarchyName
        {
            get
            {
                return this.m_HierarchyName;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.m_HierarchyName;
        }
        #endregion Public Methods
    }
}
