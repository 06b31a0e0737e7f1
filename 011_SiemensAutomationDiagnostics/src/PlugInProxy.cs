/*
 * Wraps one configured plug-in. The constructor builds a ConfigurationFacade from the plug-in's
 * configuration node, loads the assembly from the configured path, creates an instance of the
 * configured type, and hands the facade to the instance's Initialize. Load and initialization
 * failures are written to the event log instead of being thrown, which leaves IsInitialized false,
 * and the phase loops skip such proxies. Most descriptive properties throw until initialization
 * has succeeded. Derived phase proxies call SetCommonXmlValues to stamp a report PlugIn element
 * with the class, assembly and render details gathered during loading.
 */
using System.Xml.XPath;
using System;
using System.Reflection;
using System.IO;

namespace Siemens.Automation.Diagnostics
{
    internal abstract class PlugInProxy
    {
        #region Fields
        /// <summary>
        /// The loaded instance; null when the configured type is not found or does not implement
        /// IPlugIn.
        /// </summary>
        protected internal   IPlugIn                 m_IPlugIn;
        /// <summary>
        /// False until Initialize has returned true; the descriptive properties below check it
        /// before returning anything.
        /// </summary>
        protected internal   bool                    m_IsInitialized;
        protected internal   ConfigurationFacade     m_ConfigurationFacade;

        /// <summary>
        /// Set only when the instance also implements IPlugInDescription, otherwise null;
        /// PlugInDescription returns it without an initialization check.
        /// </summary>
        protected internal   IPlugInDescription      m_PlugInDescription;
        protected internal   Report                  m_Report;
        
        /// <summary>
        /// The assembly identity fields stay empty strings unless loading and instantiation
        /// succeed.
        /// </summary>
        protected internal   string m_AssemblyName    = string.Empty;
        protected internal   string m_AssemblyVersion = string.Empty;
        protected internal   string m_AssemblyCulture = string.Empty;
        protected internal   string m_AssemblyPubKeyToken = string.Empty;

        protected internal   string m_Origin          = string.Empty;
        protected internal   string m_Purpose         = string.Empty;

        protected internal   string m_RenderClassName = string.Empty;
        protected internal   string m_RenderClassAssembly = string.Empty;
        #endregion

        #region Properties
        public bool IsInitialized
        {
            get { return m_IsInitialized; }
        }

        public string TypeName
        {
            get
            {
                if (!IsInitialized)
                    throw new InvalidOperationException("Object not initialized properly!");
                return m_ConfigurationFacade.PlugInType;
            }
        }
        public string LoadPath
        {
            get
            {
                if (!IsInitialized)
                    throw new InvalidOperationException("Object not initialized properly!");
                // Path.GetFullPath resolves a relative PlugInPath against the current directory,
                // the same way Initialize does when loading, so the reported path matches the
                // loaded one.
                return Path.GetFullPath(m_ConfigurationFacade.PlugInPath);
            }
        }
        public string AssemblyName
        {
            get
            {
                if (!IsInitialized)
                    throw new InvalidOperationException("Object not initialized properly!");
                return m_AssemblyName;
            }
        }
        public string AssemblyVersion
        {
            get
            {
                if (!IsInitialized)
                    throw new InvalidOperationException("Object not initialized properly!");
                return m_AssemblyVersion;
            }
        }
        public string AssemblyCulture
        {
            get
            {
                if (!IsInitialized)
                    throw new InvalidOperationException("Object not initialized properly!");
                return m_AssemblyCulture;
            }
        }
        public string AssemblyPublicKeyToken
        {
            get
            {
                if (!IsInitialized)
                    throw new InvalidOperationException("Object not initialized properly!");
                return m_AssemblyPubKeyToken;
            }
        }
        public string Origin
        {
            get
            {
                if (!IsInitialized)
                    throw new InvalidOperationException("Object not initialized properly!");
                return m_Origin;
            }
        }
        public string Purpose
        {
            get
            {
                if (!IsInitialized)
                    throw new InvalidOperationException("Object not initialized properly!");
                return m_Purpose;
            }
        }
        public string RenderClassName
        {
            get
            {
                if (!IsInitialized)
                    throw new InvalidOperationException("Object not initialized properly!");
                return m_RenderClassName;
            }
        }
        public string RenderClassAssembly
        {
            get
            {
                if (!IsInitialized)
                    throw new InvalidOperationException("Object not initialized properly!");
                return m_RenderClassAssembly;
            }
        }
        public IPlugInDescription PlugInDescription
        {
            get { return m_PlugInDescription; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// plugIn is the plug-in's configuration element; report and position are passed to
        /// ConfigurationFacade unchanged.
        /// </summary>
        public PlugInProxy(Report report, IXPathNavigable plugIn, int position)
        {
            m_IsInitialized = false;
            
            // A null node or a facade that fails to initialize throws from the constructor; any
            // later loading problem only leaves IsInitialized false.
            if (plugIn == null)
            {
                throw new ArgumentNullException("reportItem", "Reference is null!");
            }
            m_Report = report;
            m_ConfigurationFacade = new ConfigurationFacade(m_Report, plugIn, position);

            if (!m_ConfigurationFacade.IsInitialized)
            {
                throw new InvalidOperationException("Initialization of IConfigurationImpl failed");
            }
            // Runs after the facade check because Initialize reads the path, type and render
            // settings from the facade.
            m_IsInitialized = Initialize();        
        }
        #endregion

        #region Methods
        private bool Initialize()
        {
            bool isInitialized = false;
            string dllPath = null;
            string dllName = null;
            try
            {
                dllPath = m_ConfigurationFacade.PlugInPath;
                dllName = m_ConfigurationFacade.PlugInType;
                m_RenderClassName = m_ConfigurationFacade.RenderClassName;
                m_RenderClassAssembly = m_ConfigurationFacade.RenderClassAssembly;
                // CreateInstance returns null when the type name is not found, and the as-cast
                // yields null for a type that does not implement IPlugIn; both cases lead to the
                // warning branch, not an exception.
                Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(dllPath));
                m_IPlugIn = assembly.CreateInstance(dllName) as IPlugIn;
                if (m_IPlugIn != null)
                {
                    m_AssemblyName = assembly.GetName().Name;
                    if(assembly.GetName().Version != null)
                        m_AssemblyVersion = assembly.GetName().Version.ToString();
                    // NativeName is the culture's name in its own language, read from the
                    // assembly's culture.
                    m_AssemblyCulture = assembly.GetName().CultureInfo.NativeName;                    
                    // The token bytes are written as decimal numbers between braces, separated by
                    // bars. For example, bytes 183, 122 and 92 give {183|122|92}: the loop leaves
                    // a trailing bar that Substring drops before the closing brace is added. A
                    // missing or empty token is stored as the text null.
                    if (assembly.GetName().GetPublicKeyToken() != null && assembly.GetName().GetPublicKeyToken().Length !=0)
                    {
                        m_AssemblyPubKeyToken += "{";
                        foreach (byte pubKeyByte in assembly.GetName().GetPublicKeyToken())
                        {
                            m_AssemblyPubKeyToken += pubKeyByte.ToString() + "|";
                        }
                        m_AssemblyPubKeyToken = m_AssemblyPubKeyToken.Substring(0, m_AssemblyPubKeyToken.Length - 1) + "}";
                    }
                    else
                        m_AssemblyPubKeyToken = "null";                    
                    
                    m_Origin = m_ConfigurationFacade.Origin;
                    m_Purpose = m_ConfigurationFacade.Purpose;

                    // The same facade is passed for all three arguments, so it answers every
                    // configuration interface the plug-in asks for.
                    m_IPlugIn.Initialize(m_ConfigurationFacade, m_ConfigurationFacade, m_ConfigurationFacade);
                    m_PlugInDescription = m_IPlugIn as IPlugInDescription;
                    isInitialized = true;
                }
                else
                {
                    EventLogHelper.WriteWarning("Path = " + dllPath + ", Type = " + dllName + "): Loading of the plugIn failed!");
                }

            }
            catch (Exception exc)
            {
                // Any exception from loading, instantiation or the plug-in's own Initialize is
                // logged and swallowed, so a broken plug-in only leaves the proxy uninitialized.
                EventLogHelper.WriteError("(PlugInProxy.Initialize Path = " + dllPath + ", Type = " + dllName + "): Initializing of the plugIn failed!", exc);
            }
            return isInitialized;
        }

        /// <summary>
        /// Must only be called on an initialized proxy, because every property it reads throws
        /// otherwise. It adds six attributes to the given element and a Name child that carries the
        /// assembly identity.
        /// </summary>
        protected virtual void SetCommonXmlValues(IXPathNavigable plugInNode)
        {
            XPathNavigator plugInNav = plugInNode.CreateNavigator();

            plugInNav.CreateAttribute(String.Empty, "ClassName", String.Empty, TypeName);
            plugInNav.CreateAttribute(String.Empty, "AssemblyName", String.Empty, LoadPath);
            plugInNav.CreateAttribute(String.Empty, "RenderClassName", String.Empty, RenderClassName);
            plugInNav.CreateAttribute(String.Empty, "RenderAssemblyName", String.Empty, RenderClassAssembly);
            plugInNav.CreateAttribute(String.Empty, "Origin", String.Empty, Origin);
            plugInNav.CreateAttribute(String.Empty, "Purpose", String.Empty, Purpose);

            // Name is prepended, so it becomes the first child. The navigator then moves onto it,
            // so the following four attributes land on Name rather than on the PlugIn element.
            plugInNav.PrependChildElement(plugInNav.Prefix, "Name", plugInNav.LookupNamespace(plugInNav.Prefix), null);
            plugInNav.MoveToChild("Name", plugInNav.NamespaceURI);
            plugInNav.CreateAttribute(String.Empty, "Name", String.Empty, AssemblyName);
            plugInNav.CreateAttribute(String.Empty, "Version", String.Empty, AssemblyVersion);
            plugInNav.CreateAttribute(String.Empty, "Culture", String.Empty, AssemblyCulture);
            plugInNav.CreateAttribute(String.Empty, "PublicKeyToken", String.Empty, AssemblyPublicKeyToken);
        }
        #endregion
    }
}
