/*
 * Loads the process-wide exception handling settings from an XML file below the meta-file
 * directory into a singleton holding named `ExceptionProfile` objects, and resolves the
 * `ExceptionRule` for a caught exception. `Instance` builds the singleton on first access under a
 * `ReaderWriterLock`. A `FileSystemWatcher` on the settings file clears the singleton on write, so
 * the next access reloads. Loading reads through a schema-validating reader, adds each profile,
 * then links base profiles by name. A missing file or directory yields an empty manager, whose
 * lookups fall back to a default rule for `System.Exception`.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Threading;

using Siemens.Automation.ComponentContracts;
using CSF = Siemens.Automation.CommonTrace.Global;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    [InternalUse]
    public class ExceptionProfileManager
    {
        #region Instance variables

        private const string m_XmlElementName = "ExceptionService";

        /// <summary>
        /// A relative path, combined with `XmlHelper.GetMetaFileDirectory()` in `GetMetaFileName`.
        /// It is declared before `s_FileWatcher`, so it is already initialized when that field's
        /// initializer runs `CreateFileWatcher`.
        /// </summary>
        static private string m_MetaFileName = Path.Combine(@"ExceptionHandler", "Automation-CommonTrace-ExceptionService-Settings.xml");

        /// <summary>
        /// Name of the embedded schema resource handed to the validating reader via
        /// `GetSchemaStreamPath`.
        /// </summary>
        static private string m_SchemaStreamPath =
            "Siemens.Automation.CommonTrace.TraceIntegrationDotNet._XMLSchemas.Automation-CommonTrace-ExceptionService-Settings-v1.0.xsd";

        /// <summary>
        /// Guards creating and clearing `s_Instance`; readers share it while an instance exists,
        /// and the file-change handler takes it exclusively.
        /// </summary>
        static private ReaderWriterLock s_Locker = new ReaderWriterLock();
        static private ExceptionProfileManager s_Instance = null;
        /// <summary>
        /// Null when the settings directory does not exist at type initialization; no reload
        /// happens then unless `SetMetaFileName` creates a new watcher.
        /// </summary>
        static FileSystemWatcher s_FileWatcher = CreateFileWatcher();
        private static ITrace s_Tracer = TraceManager.Instance.CreateTracer("Siemens.Automation.TraceIntegrationDotNet");

        /// <summary>
        /// Maps profile name to `ExceptionProfile`; filled by `AddProfile` during deserialization.
        /// </summary>
        private Hashtable m_Profiles = new Hashtable();

        /// <summary>
        /// Fallback when the profile or a matching rule is missing: a rule for `System.Exception`
        /// with rethrow, trace and debug message all on and the message template `"{e}"`.
        /// </summary>
        readonly private ExceptionRule m_DefaultRule = new ExceptionRule(typeof(Exception));

        #endregion Instance variables
        #region Properties

        /// <summary>
        /// Singleton instance of the exception profile manager. Needs to be internal for the unit test
        /// </summary>
        [SuppressMessage("Siemens.Design", "DES1002:FieldStaticUsedOutsideStaticConstructor", Justification = "Effort to fix is too high.")]
        static internal ExceptionProfileManager Instance
        {
            get
            {
                // A reader lock is taken first and upgraded only when no instance exists.
                // `UpgradeToWriterLock` releases the reader lock before waiting, so another thread
                // may have created the instance in between; hence the second null check.
                s_Locker.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (s_Instance == null)
                    {
                        LockCookie lc = s_Locker.UpgradeToWriterLock(Timeout.Infinite);
                        try
                        {
                            if (s_Instance == null)
                            {
                                // If `Deserialize` throws, the exception passes through both
                                // `finally` blocks and `s_Instance` stays null, so the next access
                                // tries loading again.
                                s_Instance = Deserialize();
                            }
                        }
                        finally
                        {
                            // Downgrading restores the reader lock, so the outer
                            // `ReleaseReaderLock` still matches the lock held.
                            s_Locker.DowngradeFromWriterLock(ref lc);
                        }
                    }

                    // Callers keep the returned object after the lock is released; a later reset
                    // only drops the static reference and does not alter this object.
                    return s_Instance;
                }
                finally
                {
                    s_Locker.ReleaseReaderLock();
                }
            }
        }

        static internal string GetSchemaStreamPath
        {
            get { return m_SchemaStreamPath; }
        }

        #endregion Properties
        #region Construction / Destruction

        private ExceptionProfileManager()
        {
        }

        /// <summary>
        /// Runs after every profile is loaded, so a base profile may be defined later in the file
        /// than the profile that names it. A base name with no matching profile is skipped without
        /// a trace; `TrySetBaseProfile` traces cycles.
        /// </summary>
        private void InitBaseProfileConnections()
        {
            Debug.Assert(s_Tracer != null);

            foreach (ExceptionProfile profile in this.m_Profiles.Values)
            {
                if (profile.BaseProfileName != null)
                {
                    ExceptionProfile baseProfile = FindProfile(profile.BaseProfileName);
                    if (baseProfile != null)
                    {
                        Debug.Assert(profile != baseProfile);
                        profile.TrySetBaseProfile(baseProfile);
                    }
                }
            }
        }

        #endregion
        #region Methods
        /// <summary>
        /// This method searches through the given exception handling profile. When the exception is found, the ExceptionRule is returned.
        /// When the specific exception is not found, the search is run through all base types in a recursive way.
        /// When there is still no ExceptionRule found, the default one is returned. It searches also through the base profile
        /// to find the error handling for exception.
        /// </summary>
        /// <param name="exception">Exception for which ExceptionRule is needed</param>
        /// <param name="profileName">Exception handling profile name</param>        
        /// <returns>ExceptionRule const</returns>
        internal ExceptionRule FindRule(Exception exception, string profileName)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            // A null profile name is looked up as the empty string by `FindProfile`.
            ExceptionProfile profile = FindProfile(profileName);
            if (profile == null)
            {
                s_Tracer.Warning("FindRule", m_XmlElementName,
                    "Exception handling profile \"{0}\" not found, using default rule.",
                    profileName);
                // Unknown profiles are not an error: a warning is traced and the shared default
                // rule is returned.
                return m_DefaultRule;
            }

            // The profile search covers its base profiles and the exception's base types before
            // giving up.
            ExceptionRule rule = profile.FindRule(exception);
            if (rule == null)
            {
                s_Tracer.Warning("FindRule", m_XmlElementName, 
                    "Exception handling profile \"{0}\" contains no rule for exception type \"{1}\", using default rule.",
                    profileName, exception.GetType().Name);
                return m_DefaultRule;
            }

            return rule;
        }
        #endregion Methods
        #region Private methods

        static private string GetMetaFileName()
        {
            return Path.Combine(XmlHelper.GetMetaFileDirectory(), m_MetaFileName);
        }

        #endregion
        #region Deserialization / Serialization

        /// <exception cref="Exception">
        /// Exception Generic.
        /// </exception>
        internal static ExceptionProfileManager Deserialize()
        {
            Debug.Assert(s_Tracer != null);

            ExceptionProfileManager manager = null;

            XmlReader reader = null;

            try
            {
                // When the metafile is present
                reader = XmlHelper.WrapWithValidatingReader(new XmlTextReader(GetMetaFileName()) { XmlResolver = null }, GetSchemaStreamPath);

                // Skips the XML declaration and any other leading nodes until the first
                // `ExceptionService` start element or the end of the file, where `Read` returns
                // false.
                while (reader.Read() && (reader.IsStartElement(m_XmlElementName) == false))
                {
                    // search for the first start element
                }

                if (reader.IsStartElement(m_XmlElementName) == true)
                {
                    // The reader is positioned on the `ExceptionService` start element, as the
                    // overload below requires.
                    manager = Deserialize(reader);
                }
                else
                {
                    // A file without an `ExceptionService` element gives an empty manager.
                    manager = new ExceptionProfileManager();
                }

                // Base links are resolved only now, after every profile exists.
                manager.InitBaseProfileConnections();
            }
            catch (FileNotFoundException exc)
            {
                // No exception should be thrown here
                s_Tracer.Warning("Deserialize", m_XmlElementName,
                    "Missing settings file for exception service: {0}", exc.Message);
            }
            catch (DirectoryNotFoundException exc)
            {
                // The settings folder is not installed; like a missing file, the default rule applies.
                s_Tracer.Warning("Deserialize", m_XmlElementName,
                    "Missing settings file for exception service: {0}", exc.Message);
            }
            catch (Exception exc)
            {
                // Parse, validation and duplicate errors are traced and rethrown, so `Instance`
                // throws and remains unset; only a missing file or directory falls back to an
                // empty manager.
                s_Tracer.Warning("Deserialize", m_XmlElementName,
                   "Cannot parse xml settings file for exception service: {0}", exc.Message);
                throw;
            }
            finally
            {
                reader.Close();
            }

            // When there is no metafile present, simple instance is returned
            if (manager == null)
            {
                // Reached after a `FileNotFoundException` or `DirectoryNotFoundException`, when
                // `manager` was never assigned.
                manager = new ExceptionProfileManager();
            }

            return manager;
        }

        /// <exception cref="InvalidOperationException">
        /// Unexpected XML element or element not after XML element ExceptionService
        /// </exception>
        internal static ExceptionProfileManager Deserialize(XmlReader reader)
        {
            VerifyXmlReader(reader);

            ExceptionProfileManager manager = new ExceptionProfileManager();
            // The loop below ends at the end element of this depth, which closes
            // `ExceptionService`.
            int elementDepth = reader.Depth;

            bool continueOuterLoop = true;

            while (continueOuterLoop && (reader.EOF == false))
            {
                if (reader.IsStartElement(ExceptionProfile.XmlElementName) && (reader.Depth > elementDepth))
                {
                    // `ExceptionProfile.Deserialize` consumes the whole profile element. A
                    // duplicate name makes `AddProfile` throw, which aborts the whole load.
                    manager.AddProfile(ExceptionProfile.Deserialize(reader));
                }
                else
                {
                    if ((reader.NodeType == XmlNodeType.EndElement) && (reader.Depth == elementDepth))
                    {
                        continueOuterLoop = false;
                    }

                    // Non-profile nodes, including the service's own start element on the first
                    // pass, are stepped over one at a time.
                    reader.Read();
                }
            }

            return manager;
        }

        internal static void VerifyXmlReader(XmlReader reader)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader", "Missing XmlReader instance");
            }
            else if (reader.IsStartElement(m_XmlElementName) == false)
            {
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture,
                    "XmlReader is not positioned on the start element of a '{0}' node", m_XmlElementName),
                    "reader");
            }
        }

        #endregion Deserialization / Serialization
        #region Helpers

        private void AddProfile(ExceptionProfile newProfile)
        {
            if (newProfile == null)
            {
                throw new ArgumentNullException("newProfile");
            }

            // Uses the same null-to-empty mapping as lookups, so names are compared exactly as
            // `FindRule` will see them.
            if (FindProfile(newProfile.Name) != null)
            {
                throw new ArgumentException("Duplicate exception profiles with name: " + newProfile.Name);
            }

            m_Profiles.Add(newProfile.Name, newProfile);
        }

        private ExceptionProfile FindProfile(string profileName)
        {
            // Lets callers pass null for the profile that has an empty name, since the `Hashtable`
            // indexer does not accept a null key.
            string key = profileName == null ? string.Empty : profileName;

            object tableEntry = m_Profiles[key];
            if (tableEntry != null)
            {
                return (ExceptionProfile)tableEntry;
            }

            return null;
        }

        static private FileSystemWatcher CreateFileWatcher()
        {
            string metaFileName = GetMetaFileName();
            // `FileSystemWatcher` needs an existing directory, so none is created when the
            // settings folder is absent.
            if (Directory.Exists(Path.GetDirectoryName(metaFileName)) == false)
            {
                return null;
            }
            FileSystemWatcher fw = new FileSystemWatcher()
            {
                Path = Path.GetDirectoryName(metaFileName),
                Filter = Path.GetFileName(metaFileName),
                NotifyFilter = NotifyFilters.LastWrite
            };
            // Only last-write changes to the settings file itself trigger a reset; one save may
            // raise several events, and each simply clears the instance again.
            fw.Changed += new FileSystemEventHandler(OnSettingsFileChanged);
            fw.EnableRaisingEvents = true;

            return fw;
        }

        [SuppressMessage("Siemens.Design", "DES1002:FieldStaticUsedOutsideStaticConstructor", Justification = "Effort to fix is too high.")]
        static private void OnSettingsFileChanged(object sender, FileSystemEventArgs e)
        {
            // The writer lock waits until no thread is inside `Instance`; after clearing, the next
            // access deserializes the file again.
            s_Locker.AcquireWriterLock(Timeout.Infinite);
            try
            {
                s_Instance = null;
            }
            finally
            {
                s_Locker.ReleaseWriterLock();
            }
        }

        private Hashtable GetProfiles()
        {
            return m_Profiles;
        }

        [SuppressMessage("Siemens.Design", "DES1002:FieldStaticUsedOutsideStaticConstructor", Justification = "Necessary for testability")]
        private void SetMetaFileName(string metaFileName)
        {
            // A null argument restores the default relative file name.
            string newFileName = null;
            if (metaFileName == null)
            {
                newFileName = Path.Combine(@"ExceptionHandler", "Automation-CommonTrace-ExceptionService-Settings.xml");
            }
            else
            {
                newFileName = metaFileName;
            }

            // The watcher is recreated only when the name changes. `s_Instance` is not cleared
            // here, so already loaded settings stay in use until the next reset.
            if (m_MetaFileName != newFileName)
            {
                m_MetaFileName = newFileName;
                if (s_FileWatcher != null)
                {
                    s_FileWatcher.EnableRaisingEvents = false;
                    s_FileWatcher.Dispose();
                    s_FileWatcher = null;
                }
                s_FileWatcher = CreateFileWatcher();
            }
        }

        [SuppressMessage("Siemens.Design", "DES1002:FieldStaticUsedOutsideStaticConstructor", Justification = "Necessary for testing")]
        private ExceptionProfileManager NUnitInstance
        {
            // Assigns the singleton directly without taking `s_Locker`.
            set { s_Instance = value; }
        }

        private string XMLElementName
        {
            get { return m_XmlElementName; }
        }
        #endregion Helpers
    }
}
