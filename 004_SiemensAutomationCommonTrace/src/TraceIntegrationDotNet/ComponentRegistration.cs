/*
 * Loads per-component trace filter levels from an XML settings file into a HierarchyItem name
 * tree, and reloads them when the file is written. RegisterComponentsForFileAndAddFileWatcher
 * reads the file in add mode and, only if that read succeeds, starts a FileSystemWatcher on it. A
 * change event schedules one one-shot timer per file path. When the timer fires, the file is read
 * again in update mode and ComponentTracer's change counter is bumped so tracers re-query their
 * level. The event and timer callbacks both lock on this instance, which serializes them and
 * guards the timer list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Xml;
using Siemens.Automation.CommonTrace.Global;

namespace Siemens.Automation.CommonTrace.TraceIntegrationDotNet
{
    internal class ComponentRegistration
    {
        /// <summary>
        /// Due time of the reload timer in milliseconds, so a reload starts almost at once after
        /// the first write event for a file.
        /// </summary>
        private const int m_TimerDelayTime = 1;
        /// <summary>
        /// Root of the name tree; it has no name and no level index of its own, and every Hierarchy
        /// attribute of the file becomes a path below it.
        /// </summary>
        private HierarchyItem m_HierarchyItemList;

        // List of timers for filewatcher
        private HybridDictionary m_TimerList;

        // List of FileSystemWatchers for filewatcher
        private IDictionary<string, FileSystemWatcher> m_FileSystemWatcherList;
        
        /// <summary>
        /// [Internal use only!]
        /// </summary>
        internal static ArrayList TraceFilterList
        {
            // The shared static level list, indexed by the values the tree returns from Add and
            // GetTraceFilterLevelListIndex.
            get { return HierarchyItem.TraceFilterList; }
        }

        internal ComponentRegistration()
        {
            m_HierarchyItemList = new HierarchyItem();
            m_TimerList = new HybridDictionary();
        }

        internal void RegisterComponentsForFileAndAddFileWatcher(string absoluteFile)
        {
            // A file that cannot be parsed, or that has no Modules element, is not watched at all.
            if (ReadSettingFile(absoluteFile, false))
            {
                GenerateFileSystemWatcher(absoluteFile);
            }
        }

        [SuppressMessage("Siemens.Usage", "USA1026", Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        internal bool ReadSettingFile(string file, bool update)
        {
            var returnValue = false;
            XmlDocument traceMetaDataDoc = new XmlDocument();
            try
            {
                using (var reader = TracingSecureXml.CreateXmlTextReader(file))
                {
                    traceMetaDataDoc.Load(reader);
                }

                // Get all nodes of component
                XmlNodeList xmlNodeList = null;

                try
                {
                    // Only the first Modules element is used; each of its child nodes is one
                    // component entry with Hierarchy and TraceFilterLevel attributes.
                    xmlNodeList = traceMetaDataDoc.GetElementsByTagName("Modules");
                    XmlNode xmlNode = xmlNodeList.Item(0);
                    if (xmlNode != null)
                    {
                        foreach (XmlNode componentNode in xmlNode.ChildNodes)
                        {
                            // A child node with no attribute collection makes the helper throw
                            // ArgumentNullException, which is caught as ArgumentException below;
                            // the call then returns false, while entries processed earlier stay
                            // applied.
                            string hierarchy = GetStringFromXmlAttributeCollection(componentNode.Attributes,
                                "Hierarchy");
                            string traceFilterLevelreadFromXMLFile = GetStringFromXmlAttributeCollection(
                                componentNode.Attributes, "TraceFilterLevel");

                            // Check for valid inputs
                            if (!string.IsNullOrEmpty(hierarchy) && !string.IsNullOrEmpty(traceFilterLevelreadFromXMLFile))
                            {
                                // Parsing ignores case. An unknown level name throws
                                // ArgumentException, which ends the loop the same way: earlier
                                // entries are kept and the result is false.
                                var tfl = (TraceFilterLevel)
                                    Enum.Parse(typeof (TraceFilterLevel),
                                        traceFilterLevelreadFromXMLFile, true);
                                // Update mode changes an existing node, all its descendants and
                                // its '@'-qualified siblings, and adds the node if it is missing;
                                // the first read only adds nodes, and Add leaves an already
                                // present node's level unchanged.
                                if (update)
                                {
                                    m_HierarchyItemList.SetTraceFilterLevelListIndex(hierarchy, (int)tfl);
                                }
                                else
                                {
                                    m_HierarchyItemList.Add(hierarchy, (int)tfl);
                                }
                            }
                        }
                        // Set as soon as a Modules element exists, even if none of its entries was
                        // valid.
                        returnValue = true;
                    }
                }
                finally
                {
                    if (xmlNodeList != null)
                    {
                        ((IDisposable)xmlNodeList).Dispose();
                    }
                }
            }
            catch (XmlException)
            {
                // Exception accepted, returnValue is already false, since no trace component will be loaded.
                returnValue = false;
            }
            catch (ArgumentException)
            {
                // Exception accepted, returnValue is already false, since no trace component will be loaded.
                returnValue = false;
            }

            return returnValue;
        }

        internal void DisposeComponentRegistation()
        {
            if (m_FileSystemWatcherList != null)
            {
                // Keys are copied first because RemoveFileSystemWatcher removes entries from this
                // dictionary, and a live enumeration over it would then fail.
                var keys = new string[m_FileSystemWatcherList.Keys.Count];
                m_FileSystemWatcherList.Keys.CopyTo(keys, 0);
                foreach (string key in keys)
                {
                    RemoveFileSystemWatcher(key);
                }
                m_FileSystemWatcherList = null;
            }
        }

        internal int GetTraceFilterLevelListIndex(string name)
        {
            return m_HierarchyItemList.GetTraceFilterLevelListIndex(name);
        }

        /// <summary>
        /// Returns the attribute's inner text, or null when the attribute is missing; only a null
        /// collection throws.
        /// </summary>
        static string GetStringFromXmlAttributeCollection(XmlAttributeCollection xmlAttributeCollection, string item)
        {
            if (xmlAttributeCollection == null)
            {
                throw new ArgumentNullException(nameof(xmlAttributeCollection), "The paramter " + nameof(xmlAttributeCollection) + " is null");
            }
            XmlNode myNode = xmlAttributeCollection.GetNamedItem(item);
            if (myNode == null)
            {
                return null;
            }
            return myNode.InnerText;
        }

        void GenerateFileSystemWatcher(string traceSettingsFileName)
        {
            // The dictionary key is the bare file name, and RemoveFileSystemWatcher derives the
            // same key from the path.
            string file = Path.GetFileName(traceSettingsFileName);
            string path = Path.GetDirectoryName(traceSettingsFileName);
            FileSystemWatcher fileSystemWatcher = new FileSystemWatcher(path, file);
            // Only last-write changes raise Changed. One save can raise several events, which the
            // timer list collapses into one reload.
            fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
            fileSystemWatcher.Changed += TraceSettingFileWasChanged;
            if (m_FileSystemWatcherList == null)
            {
                m_FileSystemWatcherList = new Dictionary<string, FileSystemWatcher>();
            }
            m_FileSystemWatcherList.Add(file, fileSystemWatcher);
            // Raising starts only after the watcher is configured and stored.
            fileSystemWatcher.EnableRaisingEvents = true;
        }

        void RemoveFileSystemWatcher(string traceSettingsFileName)
        {
            string file = Path.GetFileName(traceSettingsFileName);
            if (m_FileSystemWatcherList != null)
            {
                m_FileSystemWatcherList[file].Changed -= TraceSettingFileWasChanged;
                m_FileSystemWatcherList.Remove(file);
            }
        }

        /// <summary>
        /// Called on a watcher thread; it shares the monitor of this instance with OnTimerGoOff.
        /// </summary>
        void TraceSettingFileWasChanged(object source, FileSystemEventArgs e)
        {
            lock (this)
            {
                FileInfo fileInfo = new FileInfo(e.FullPath);
                // An empty file is ignored; a later write that gives it content raises a new
                // event.
                if (fileInfo.Length == 0)
                {
                    return;
                }
                // While a reload for this path is pending, further events are dropped; the entry
                // is removed only after that reload finishes.
                if (m_TimerList.Contains(fileInfo.FullName))
                {
                    return;
                }
                // Period -1 makes the timer fire once. If it fires before the Add below, its
                // callback blocks on the lock this method still holds, so the entry always exists
                // when the callback looks it up. Storing the timer also keeps it referenced until
                // it is disposed.
                Timer timer = new Timer(OnTimerGoOff, fileInfo.FullName, m_TimerDelayTime, -1 /* No periodic timeout */);
                m_TimerList.Add(fileInfo.FullName, timer);
            }
        }

        /// <summary>
        /// The timer state is the full path that was used as the timer list key.
        /// </summary>
        void OnTimerGoOff(object traceSettingFile)
        {
            lock (this)
            {
                string settingFile = traceSettingFile as string;
                try
                {
                    // Update mode, so the new levels overwrite existing ones and spread to
                    // descendants.
                    ReadSettingFile(settingFile, true);
                }
                catch (IOException)
                {
                    // The file is still held by its writer; this reload is skipped.
                }
                // Bumped even when the read failed; each tracer re-reads its level on its next
                // IsTraceAllowed call.
                ComponentTracer.TraceMetaFileWasChanged();
                // Removing the entry lets the next change event schedule a new reload.
                Timer myTempTimer = m_TimerList[settingFile] as Timer;
                if (myTempTimer != null)
                {
                    myTempTimer.Dispose();
                    m_TimerList.Remove(settingFile);
                }
            }
        }
    }
}
