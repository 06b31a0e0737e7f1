namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Text;
    using System.Threading;
    using Siemens.Automation.CommonTrace.Global;
    using Siemens.Automation.ComponentContracts;

    /// <summary>
    /// Build in tracing used for debugging purpose in project development. Not to be used for logging inside the automation product.
    /// Instead, Event Tracing for Windows (ETW) should be used where appropriate.
    /// </summary>
    /// <remarks>
    /// The <c>TraceManager</c> requires that the trace settings are defined in xml files stored in the settings directory given by the deployment file.
    /// <para>
    /// The component and its classes are registered to the trace manager on first tracer creation.
    /// Note that if valid trace settings cannot be found at registration, tracing is disabled for the class.
    /// </para>
    /// </remarks>
    [Obsolete("Siemens.Automation.CommonTrace.IntegrationDotNet should not be used anymore. Instead, Event Tracing for Windows (ETW) should be used where appropriate." +
              "For more info see https://wiki.example/HowTo_Use_Tracing.")]
    [PublicUse]
    public class TraceManager : ITraceManager, IInternalTraceManager
    {
        #region private fields

        private const string m_ClassName = "Siemens.Automation.CommonTrace.TraceIntegrationDotNet.TraceManager";

        private const string m_SchemaPath = @"Siemens.Automation.CommonTrace.TraceIntegrationDotNet._XMLSchemas.";

        private const int m_TracerIndexArrayStartSize = 1000;
        private const int m_TracerIndexArraySizeIncrement = 100;

        /// <summary>
        /// One static lock guards tracer creation, filter lookup and the factory property.
        /// </summary>
        private static readonly object SLockObject = new object();

        // Use lazy for threadsafty init. On init call back (CreateInstance) private constructor is called.
        private static readonly Lazy<ITraceManager> s_Instance = new Lazy<ITraceManager>(CreateInstance, LazyThreadSafetyMode.ExecutionAndPublication);

        private readonly string m_SettingsDirectory;

        private readonly Dictionary<string, IComponentTrace> m_TracerStore;

        private readonly DeploymentXmlFile m_DeploymentXmlFile;

        /// <summary>
        /// Used traced buffer pool.
        /// </summary>
        private readonly ITraceMessageBufferPool m_TraceMessageBufferPool;

        /// <summary>
        /// The trace filter list.
        /// </summary>
        private readonly ComponentRegistration m_TracerList;

        /// <summary>
        /// Factory for creation of <see cref="ITraceEngineWrapper"/>
        /// </summary>
        private ITraceEngineWrapperFactory m_ITraceEngineWrapperFactory;

        /// <summary>
        /// Internal tracer instance.
        /// </summary>
        private ITrace m_Tracer;

        /// <summary>
        /// The blob structure of the trace message, used by the TraceEngineWrapper.
        /// </summary>
        private MessageBlobElement[] m_TraceMessageBlobStructure;

        /// <summary>
        /// TraceMetaInfo.xml file version.
        /// </summary>
        private string m_TraceMetaInfoFileVersion;

        private int[] m_TracerIndexArray;
        private int m_TracerIndexArrayFreePosition;
        #endregion private fields

        #region private properties

        /// <summary>
        /// Gets the current TraceEngineWrapperFactory.
        /// </summary>
        private ITraceEngineWrapperFactory TraceEngineFactory
        {
            get
            {
                if (this.m_ITraceEngineWrapperFactory == null)
                {
                    lock (SLockObject)
                    {
                        this.m_ITraceEngineWrapperFactory = new TraceEngineWrapperFactory();
                    }
                }

                return this.m_ITraceEngineWrapperFactory;
            }
        }

        /// <summary>
        /// Gets the internal tracer.
        /// </summary>
        private ITrace InternalTracer
        {
            get
            {
                return this.m_Tracer;
            }
        }
        #endregion private properties

        #region private methods

        /// <summary>
        /// Initializes a new instance of the <see cref="TraceManager"/> class.
        /// </summary>
        private TraceManager()
        {
            // Settings, buffer pool and meta info paths all come from this deployment file; any
            // exception here makes CreateInstance fall back to the mockup manager.
            this.m_DeploymentXmlFile = new DeploymentXmlFile(@"Automation-Trace-DeploymentIdentifier.xml");
            this.m_SettingsDirectory = m_DeploymentXmlFile.GetPath(@"Own_AppData_SettingsPath");
            string bufferSettingsPath = Path.Combine(Path.Combine(this.m_SettingsDirectory, @"..\Buffer"), "Automation-CommonTrace-IntegrationDotNet-Pool.xml");
            // Without the pool settings file, the pool uses its built-in defaults.
            if (File.Exists(bufferSettingsPath))
            {
                using (FileStream bufferSettingsFile = File.OpenRead(bufferSettingsPath))
                {
                    this.m_TraceMessageBufferPool = new TraceMessageBufferPool(bufferSettingsFile);
                }
            }
            else
            {
                this.m_TraceMessageBufferPool = new TraceMessageBufferPool(null);
            }

            this.m_TracerStore = new Dictionary<string, IComponentTrace>();
            this.m_TracerList = new ComponentRegistration();

            // Every XML file in the settings directory is registered and watched, so trace levels
            // can change at run time.
            foreach (string file in Directory.GetFiles(this.m_SettingsDirectory, "*.xml"))
            {
                m_TracerList.RegisterComponentsForFileAndAddFileWatcher(file);
            }

            this.m_TracerIndexArray = new int[m_TracerIndexArrayStartSize];
            this.m_TracerIndexArrayFreePosition = 0;

            // Check if the file to be checked is there. If not, decoding is switched off.
            string traceMetaInfoPath = Path.Combine(this.m_DeploymentXmlFile.GetPath("Own_AppData_DecodePath"), @"Automation-CommonTrace-IntegrationDotNet-MetaInfo.xml");
            // When the meta info file is missing, the blob structure and version stay null and are
            // passed on as null.
            if (File.Exists(traceMetaInfoPath))
            {
                // The meta info reader logs through this logger, because the internal tracer does
                // not exist yet at this point.
                ILogger log = TraceWrapper.Create(null);
                this.LoadTraceMessageBlobStructure(log, traceMetaInfoPath);
                this.LoadTraceMetaInfoFileVersion(log, traceMetaInfoPath);
            }

            // This must run last, since creating a tracer uses the tracer store, the index array
            // and the meta info that are set up above.
            this.CreateInternalTracer();
        }
        #endregion private methods

        #region public members

        /// <summary>
        /// Creates and gets the TraceManager.
        /// </summary>
        public static ITraceManager Instance
        {
            get { return s_Instance.Value; }
        }

        #endregion public members

        #region private methods

        ITrace ITraceManager.CreateTracer(string componentName)
        {
            lock (TraceManager.SLockObject)
            {
                // Frame 2 is read inside GetClassNameFromStackTrace, so the extra call levels here
                // must stay as they are or a different frame will be named.
                return this.CreateTracer(componentName, TraceManager.GetClassNameFromStackTrace());
            }
        }

        ITrace ITraceManager.CreateTracer<T>(string componentName)
        {
            lock (TraceManager.SLockObject)
            {
                // The generic argument names of T are added to the name of the calling class.
                return this.CreateTracer(componentName, TraceManager.GetClassNameForGenericClasses(TraceManager.GetClassNameFromStackTrace(), typeof(T).GetGenericArguments()));
            }
        }

        int IInternalTraceManager.GetCurrentTraceFilterLevel(int tracerIndex)
        {
            lock (TraceManager.SLockObject)
            {
                // The filter list is static on ComponentRegistration and is indexed by the value
                // that was stored when the tracer was created.
                return (int)ComponentRegistration.TraceFilterList[tracerIndex];
            }
        }

        /// <summary>
        /// Create instance of 'TraceManager'.
        /// </summary>
        /// <returns>A new instance of TraceManager</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "If something goes wrong within the init of the TraceManager, the application should not fail.")]
        private static ITraceManager CreateInstance()
        {
            // Any setup failure gives a manager that hands out silent tracers, so callers never
            // get null.
            try
            {
                return new TraceManager();
            }
            catch (Exception)
            {
                // In case there's any error while initializing the trace engine, return an object which won't cause any NullReferenceExceptions.
                return new TraceManagerMockup();
            }
        }

        /// <summary>
        /// Creates a new tracer instance.
        /// </summary>
        /// <param name="componentName">Name of the component if already known, otherwise null.</param>
        /// <param name="className">Name of the class.</param>
        /// <returns>Tracer instance.</returns>
        private ITrace CreateTracer(string componentName, string className)
        {
            ITrace traceCategory;

            // Without a component name, a silent tracer is returned and is not stored.
            if (string.IsNullOrEmpty(componentName) || string.IsNullOrEmpty(className))
            {
                // At least the component name is needed to create a regular tracer.
                if (this.InternalTracer != null)
                {
                    // Frame 2 should be the caller of CreateTracer through the interface method;
                    // this depends on the current call depth.
                    StackFrame stackFrame = new StackTrace().GetFrame(2);

                    string message = string.Format("The class: {0} is using an empty ComponentName-Key, therefore an TracerMockup is returned", stackFrame.GetMethod().DeclaringType);

                    this.InternalTracer.Error("TraceManager.CreateTracer", message);
                }

                traceCategory = new TracerMockup();
            }
            else
            {
                HierarchyName hierarchyName = new HierarchyName(componentName, className, null);

                if (this.InternalTracer != null && this.InternalTracer.IsDebugAllowed)
                {
                    this.InternalTracer.Debug("TraceManager.CreateTracer", "The component '{0}' creates an tracer object", hierarchyName.ComponentName);
                }

                // Check if the tracer has already been created
                if (this.m_TracerStore.ContainsKey(hierarchyName.ComponentName))
                {
                    traceCategory = this.m_TracerStore[hierarchyName.ComponentName].GetTracerForClass(hierarchyName);
                }
                else
                {
                    IComponentTrace componentTrace = this.CreateComponentTracer(hierarchyName);

                    if (componentTrace != null)
                    {
                        traceCategory = componentTrace.GetTracerForClass(hierarchyName);
                        this.m_TracerStore.Add(hierarchyName.ComponentName, componentTrace);
                    }
                    else
                    {
                        if (this.InternalTracer != null && this.InternalTracer.IsErrorAllowed)
                        {
                            string message = string.Format("The ComponentTracer for the ID '{0}' could not be created.", hierarchyName.ComponentName);
                            this.InternalTracer.Error("TraceManger.CreateTracer", message);
                        }

                        traceCategory = new TracerMockup();
                        // The failed component is cached as a silent tracer so that setup is not
                        // tried again; this cast assumes TracerMockup implements IComponentTrace.
                        this.m_TracerStore.Add(hierarchyName.ComponentName, (IComponentTrace)traceCategory);
                    }
                }
            }

            return traceCategory;
        }

        /// <summary>
        /// Creates the component tracer.
        /// </summary>
        /// <param name="hierarchyName">Name of the hierarchy.</param>
        /// <returns>Instances of <see cref="IComponentTrace"/> class.</returns>
        private IComponentTrace CreateComponentTracer(HierarchyName hierarchyName)
        {
            IComponentTrace componentTrace = null;

            // Get an index into the trace filter list.
            int index = this.m_TracerList.GetTraceFilterLevelListIndex(hierarchyName.ComponentName);

            // A valid index that can used to get the trace level of specific classes.
            if (index >= 0)
            {
                // The given name of the component has to be saved in case of changes in the XML file and a reload of it.
                this.SaveComponentTracerIndex(index);

                // Every trace engine provides an own trace message buffer.
                ITraceEngineWrapper traceData = this.TraceEngineFactory.CreateTraceEngineWrapper(m_DeploymentXmlFile);
                ITraceEngineWrapper errorData = this.TraceEngineFactory.CreateTraceEngineWrapper(m_DeploymentXmlFile);

                // Both normal and error writers must open; if either fails, no tracer is created,
                // although the index has already been saved.
                if (traceData.Open("Automation-CommonTrace-IntegrationDotNet-MetaInfo.xml", "Automation-CommonTrace-IntegrationDotNet-DefaultWriterSettings.xml", this.m_SettingsDirectory + @"\", m_TraceMetaInfoFileVersion)
                    && errorData.Open("Automation-CommonTrace-IntegrationDotNet-MetaInfo.xml", "Automation-CommonTrace-IntegrationDotNet-ErrorWriterSettings.xml", this.m_SettingsDirectory + @"\", m_TraceMetaInfoFileVersion))
                {
                    componentTrace = new ComponentTracer(index, hierarchyName, traceData, errorData, this.m_TraceMessageBlobStructure, this.m_TraceMessageBufferPool, this);
                }
            }

            return componentTrace;
        }

        /// <summary>
        /// Saves the index of the component tracer.
        /// </summary>
        /// <param name="index">The index.</param>
        private void SaveComponentTracerIndex(int index)
        {
            // When full, the array grows by a fixed 100 entries, so 1000 becomes 1100 on the first
            // overflow.
            if (this.m_TracerIndexArrayFreePosition >= this.m_TracerIndexArray.Length)
            {
                int[] tmp = new int[this.m_TracerIndexArray.Length + m_TracerIndexArraySizeIncrement];
                this.m_TracerIndexArray.CopyTo(tmp, 0);
                this.m_TracerIndexArray = tmp;

                if (this.InternalTracer != null)
                {
                    this.InternalTracer.Debug("SaverTracerIndex", "The tracer index array was extended by '{0}' to '{1}'.", m_TracerIndexArraySizeIncrement, this.m_TracerIndexArray.Length);
                }
            }

            this.m_TracerIndexArray.SetValue(index, this.m_TracerIndexArrayFreePosition);
            ++this.m_TracerIndexArrayFreePosition;
        }

        /// <summary>
        /// Loads the meta information about the entries in the trace message.
        /// </summary>
        /// <param name="logger">A logger of the error tracer.</param>
        /// <param name="traceMetaInfoFileName">the file name of the xml which contains the schemas.</param>
        private void LoadTraceMessageBlobStructure(ILogger logger, string traceMetaInfoFileName)
        {
            // The meta info file is read twice, once here for the structure and once for the
            // version, each time with its own reader.
            using (TraceMetaInfoReader traceMetaInfoReader = new TraceMetaInfoReader(m_SchemaPath, traceMetaInfoFileName, logger))
            {
                traceMetaInfoReader.Load();
                m_TraceMessageBlobStructure = traceMetaInfoReader.GetTraceMessage();
            }
        }

        /// <summary>
        /// Loads the trace meta information file version string.
        /// </summary>
        /// <param name="logger">A logger of the error tracer.</param>
        /// <param name="traceMetaInfoFileName">the file name of the xml which contains the schemas.</param>
        private void LoadTraceMetaInfoFileVersion(ILogger logger, string traceMetaInfoFileName)
        {
            using (TraceMetaInfoReader traceMetaInfoReader = new TraceMetaInfoReader(m_SchemaPath, traceMetaInfoFileName, logger))
            {
                m_TraceMetaInfoFileVersion = traceMetaInfoReader.GetVersion();
            }
        }

        /// <summary>
        /// Gets the name of the class from stack trace.
        /// </summary>
        /// <returns>The class name.</returns>
        private static string GetClassNameFromStackTrace()
        {
            // Frame two hast to contain the enclosing class of the tracer.
            return new StackTrace().GetFrame(2).GetMethod().DeclaringType.ToString();
        }

        /// <summary>
        /// Gets the name of the class for generic type instance.
        /// </summary>
        /// <param name="className">Name of the class.</param>
        /// <param name="generics">The generic type instance.</param>
        /// <returns>The class name.</returns>
        private static string GetClassNameForGenericClasses(string className, IEnumerable<Type> generics)
        {
            // Names of generic types carry a backtick and arity, as in "Foo`1".
            int index = className.IndexOf('`');

            // Check if the given class is a generic class
            if (index < 0)
            {
                return className;
            }

            // Add all the chars from 0 to the index of `
            StringBuilder classNameBuilder = new StringBuilder(className.Remove(index));

            StringBuilder classNameGenericsBuilder = new StringBuilder();

            // Add the .<
            classNameGenericsBuilder.Append(@".<");

            // Use a flag to check if comma should be added to the concat string
            bool first = true;
            int count = 0;
            foreach (Type genType in generics)
            {
                count++;

                if (first)
                {
                    classNameGenericsBuilder.Append(genType.FullName.Replace(".", ":"));
                    first = false;
                }
                else
                {
                    classNameGenericsBuilder.Append(',');
                    classNameGenericsBuilder.Append(genType.FullName.Replace(".", ":"));
                }
            }

            classNameGenericsBuilder.Append('>');

            classNameBuilder.Append('<');
            classNameBuilder.Append(count);
            classNameBuilder.Append('>');

            classNameBuilder.Append(classNameGenericsBuilder.ToString());

            return classNameBuilder.ToString();
        }

        /// <summary>
        /// Creates the internal tracer.
        /// </summary>
        private void CreateInternalTracer()
        {
            // While this call runs, InternalTracer is still null, so none of the diagnostics in
            // CreateTracer fire.
            this.m_Tracer = this.CreateTracer("Siemens.Automation.TraceIntegrationDotNet", TraceManager.m_ClassName);
        }
        #endregion
    }
}
