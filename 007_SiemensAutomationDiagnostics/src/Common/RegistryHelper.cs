#define CODE_ANALYSIS
#pragma warning disable 1591
using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using Microsoft.Win32;

namespace Siemens.Automation.Diagnostics.Common
{
    /// <summary>
    /// Provides registry related functionalities.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Gets the key given as string. e.g. HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft
        /// </summary>
        /// <param name="keyName">Name of the key.</param>
        /// <returns>The registry key.</returns>
        public static RegistryKey OpenRegistry(string keyName)
        {
            RegistryKey returnValue = null;

            // The root name is compared in upper case, so "hkey_local_machine\..." also matches;
            // short forms such as "HKLM" give null.
            string aKeyName = SubtreeName(keyName);

            if ("HKEY_CLASSES_ROOT" == aKeyName)
            {
                returnValue = Registry.ClassesRoot;
            }
            else if ("HKEY_CURRENT_CONFIG" == aKeyName)
            {
                returnValue = Registry.CurrentConfig;
            }
            else if ("HKEY_CURRENT_USER" == aKeyName)
            {
                returnValue = Registry.CurrentUser;
            }
            else if ("HKEY_LOCAL_MACHINE" == aKeyName)
            {
                returnValue = Registry.LocalMachine;
            }
            else if ("HKEY_USERS" == aKeyName)
            {
                returnValue = Registry.Users;
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the subtree name accordingly to the rules used by Microsoft WinApi Registry subsystem.
        /// </summary>
        /// <param name="keyName">Key name of the registry.</param>
        /// <returns>The name of the subtree or null if the key name holds none.</returns>
        public static string SubtreeName(string keyName)
        {
            if (null == keyName)
            {
                throw new ArgumentNullException("keyName", "Value must not be null.");
            }

            string returnValue = null;

            int index = keyName.IndexOf('\\');

            // A key with no backslash or starting with one has no root part and gives null.
            if (index > 0)
            {
                returnValue = keyName.Substring(0, index).ToUpperInvariant();
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the key name accordingly to the rules used by Microsoft WinApi Registry subsystem.
        /// </summary>
        /// <param name="keyName">Key name of the registry.</param>
        /// <returns>The local key name or null if the key name holds none.</returns>
        public static string LocalKeyName(string keyName)
        {
            if (null == keyName)
            {
                throw new ArgumentNullException("keyName", "Value must not be null.");
            }

            string returnValue = null;

            int index = keyName.IndexOf('\\');

            if (index > 0)
            {
                // Everything after the first backslash is the subkey path, for example
                // "SOFTWARE\Path" from "HKEY_LOCAL_MACHINE\SOFTWARE\Path".
                returnValue = keyName.Substring(index + 1);
            }
            
            return returnValue;
        }


        /// <summary>
        /// Gets the string value of a registry entry
        /// </summary>
        /// <remarks>
        /// (environment variables will be inserted to the string where they are referenced as  %variablename%)
        /// </remarks>
        /// <param name="registryKey">Registry key.</param>
        /// <param name="registryValue">Registry keys value.</param>
        /// <returns>Registry value or null if key not available.</returns>
        public static string GetStringValue(string registryKey, string registryValue)
        {
            if (null == registryKey)
            {
                throw new ArgumentNullException("registryKey", "Value must not be null.");
            }

            if (null == registryValue)
            {
                throw new ArgumentNullException("registryValue", "Value must not be null.");
            }

            // Only string values are returned; DWORD, binary and other kinds turn into null.
            string returnValue = GetValue(registryKey, registryValue) as string;
            
            if (null != returnValue)
            {
                // Percent references are expanded, for example in REG_EXPAND_SZ data read without
                // expansion.
                returnValue = Environment.ExpandEnvironmentVariables(returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Retrieves the value associated with the specified name in the specified registry key.
        /// </summary>
        /// <param name="registryKey">The registry key path of the key needed.</param>
        /// <param name="registryValue">The value of the key needed.</param>
        /// <returns>The value.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
            Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static object GetValue(string registryKey, string registryValue)
        {
            if (null == registryKey)
            {
                throw new ArgumentNullException("registryKey", "Value must not be null.");
            }

            if (null == registryValue)
            {
                throw new ArgumentNullException("registryValue", "Value must not be null.");
            }

            object returnValue = null;

            if (null != registryKey && registryKey.Length > 0)
            {
                RegistryKey baseKey = null;
                RegistryKey key = null;
                try 
			    {	        
                    string aRegistryKey = RegistryHelper.LocalKeyName(registryKey);

			        baseKey = RegistryHelper.OpenRegistry(registryKey);
                    if (null != baseKey)
                    {
                        // A bare root such as "HKEY_CURRENT_USER\" has an empty subkey path and
                        // yields null instead of reading the root's values.
                        if (null != aRegistryKey && aRegistryKey.Length > 0)
                        {
                            // The subkey is opened read-only; a missing key gives null rather than
                            // an exception.
                            key = baseKey.OpenSubKey(aRegistryKey);
                            if (null != key)
                            {
                                returnValue = key.GetValue(registryValue);
                            }
                        }
                    }
			    }
                catch (ArgumentException)
                {
                    returnValue = null;
                }
			    finally
			    {
                    if (null != key)
                    {
                        key.Close();
                    }
                    
                    // The root key object is closed as well; it is one of the static Registry
                    // fields.
                    if (null != baseKey)
                    {
                        baseKey.Close();
                    }
			    }	        
            }

            return returnValue;
        }

        /// <summary>
        /// Retrieves the value associated with the specified name. If you retrieve a subkey, the default (unnamed) value is returned.
        /// </summary>
        /// <param name="registryKey">The RegistryKey in which a key is needed.</param>
        /// <param name="valueName">The value of the key needed.</param>
        /// <param name="data">The value.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
            Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool GetValue(RegistryKey registryKey, string valueName, out object data)
        {
            if (null == registryKey)
            {
                throw new ArgumentNullException("registryKey", "Value must not be null.");
            }

            if (null == valueName)
            {
                throw new ArgumentNullException("valueName", "Value must not be null.");
            }

            bool returnValue = false;

            data = null;
            // The explicit null checks above already throw, so this test is always true here.
            if (null != registryKey && null != valueName)
            {
                try
                {
                    // A missing value gives null data while still returning true.
                    data = registryKey.GetValue(valueName);
                    returnValue = true;
                }
                catch (ArgumentException)
                {
                    returnValue = false;
                }
                catch (SecurityException)
                {
                    returnValue = false;
                }
                catch (ObjectDisposedException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Opens a new RegistryKey that represents the requested key and allows editing.
        /// </summary>
        /// <param name="baseKey">Base on that the sub key can be opened.</param>
        /// <param name="name">The name or path of the sub key to open.</param>
        /// <param name="subKey">The key needeed.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        [SuppressMessage("Siemens.Usage", "USA1026",
             Justification = "Methods of .Net Framework throw arguments exceptions which are catched and passed on by return values")]
        public static bool OpenSubKey(RegistryKey baseKey, string name, out RegistryKey subKey)
        {
            if (null == baseKey)
            {
                throw new ArgumentNullException("baseKey", "Value must not be null.");
            }

            if (null == name)
            {
                throw new ArgumentNullException("name", "Value must not be null.");
            }


            bool returnValue = false;

            subKey = null;
            if (null != baseKey && null != name)
            {
                try
                {
                    // A missing subkey returns true with a null key, so the caller must check
                    // subKey as well as the result.
                    subKey = baseKey.OpenSubKey(name);
                    returnValue = true;
                }
                catch (ArgumentNullException)
                {
                    returnValue = false;
                }
                catch (ArgumentException)
                {
                    returnValue = false;
                }
                catch (ObjectDisposedException)
                {
                    returnValue = false;
                }
                catch (SecurityException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Retrieves an array of strings that contains all the value names associated with this key.
        /// </summary>
        /// <param name="key">Key in which value names are searched for.</param>
        /// <param name="valueNames">String of value names.</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        public static bool GetValueNames(RegistryKey key, out string[] valueNames)
        {
            if (null == key)
            {
                throw new ArgumentNullException("key", "Value must not be null.");
            }

            bool returnValue = false;

            valueNames = null;
            if (null != key)
            {
                try
                {
                    valueNames = key.GetValueNames();
                    returnValue = true;
                }
                catch (ObjectDisposedException)
                {
                    returnValue = false;
                }
                catch (SecurityException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Retrieves an array of strings that contains all the subkey names of this key.
        /// </summary>
        /// <param name="key">Key in which to look for subkeys.</param>
        /// <param name="keyNames">Subkeys</param>
        /// <returns>True if the method completed successfull, false otherwise.</returns>
        public static bool GetSubKeyNames(RegistryKey key, out string[] keyNames)
        {
            // Unlike the other helpers, a null key gives false instead of throwing.
            bool returnValue = false;

            keyNames = null;
            if (null != key)
            {
                try
                {
                    keyNames = key.GetSubKeyNames();
                    returnValue = true;
                }
                catch (ObjectDisposedException)
                {
                    returnValue = false;
                }
                catch (SecurityException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

    }
}
