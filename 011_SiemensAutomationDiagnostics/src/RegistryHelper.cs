namespace Siemens.Automation.Diagnostics
{
    using System;
    using Microsoft.Win32;

    /// <summary>
    /// The class provides registry functionality for the error report.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// This function opens a registry key based on a given registry key path.
        /// If there are errors, the function returns a null value.
        /// </summary>
        /// <param name="keyName">The key to open, including the root branch.</param>
        /// <returns>The registry key.</returns>
        public static RegistryKey OpenRegistry(string keyName)
        {
            // Throws ArgumentNullException for a null keyName. A name without a backslash gives
            // null here and therefore null from this method.
            string subtreeName = SubtreeName(keyName);

            // SubtreeName upper-cases its result, so the root name matches in any case. Only the
            // full root names are recognised; short forms return null.
            if ("HKEY_CLASSES_ROOT" == subtreeName)
            {
                return Registry.ClassesRoot;
            }

            if ("HKEY_CURRENT_CONFIG" == subtreeName)
            {
                return Registry.CurrentConfig;
            }

            if ("HKEY_CURRENT_USER" == subtreeName)
            {
                return Registry.CurrentUser;
            }

            if ("HKEY_DYN_DATA" == subtreeName)
            {
                return Registry.DynData;
            }

            if ("HKEY_LOCAL_MACHINE" == subtreeName)
            {
                return Registry.LocalMachine;
            }

            if ("HKEY_USERS" == subtreeName)
            {
                return Registry.Users;
            }

            // Error case
            return null;
        }

        /// <summary>
        /// Returns the subtree of a key name.
        /// </summary>
        /// <param name="keyName">The full key name.</param>
        /// <returns>The subtree name.</returns>
        public static string SubtreeName(string keyName)
        {
            if (keyName == null)
            {
                throw new ArgumentNullException("keyName", "Value must not be null.");
            }

            // An index of 0 or -1 counts as no root, so "\Software" and "HKEY_USERS" alone both
            // give null.
            int index = keyName.IndexOf('\\');
            if (index > 0)
            {
                return keyName.Substring(0, index).ToUpperInvariant();
            }

            return null;
        }

        /// <summary>
        /// Returns the local name of a key name without the root registry branch.
        /// </summary>
        /// <param name="keyName">The key name.</param>
        /// <returns>The local names of the key.</returns>
        public static string LocalKeyName(string keyName)
        {
            if (keyName == null)
            {
                throw new ArgumentNullException("keyName", "Value must not be null.");
            }

            int index = keyName.IndexOf('\\');
            if (index > 0)
            {
                // Everything after the first backslash is kept: "HKEY_CURRENT_USER\Software\A\B"
                // gives "Software\A\B".
                return keyName.Substring(index + 1);
            }

            return null;
        }

        /// <summary>
        /// Gets value from registry key and makes sure that any
        /// environment variables are expanded. Return null if something
        /// failed or there is no value.
        /// </summary>
        /// <param name="registryKey">Name of the registry key.</param>
        /// <param name="registryValue">The value.</param>
        /// <returns>expanded string value</returns>
        public static string GetStringValue(string registryKey, string registryValue)
        {
            if (registryKey == null)
            {
                throw new ArgumentNullException("registryKey", "Value must not be null.");
            }

            if (registryValue == null)
            {
                throw new ArgumentNullException("registryValue", "Value must not be null.");
            }

            // Get the value from registry
            object data = RegistryHelper.GetValue(registryKey, registryValue);
            // Values that are not strings, such as DWORD or multi-string data, give null.
            string dataString = data as string;

            // Make sure that any environment variables are expanded
            if (dataString != null)
            {
                // This expands %NAME% references in string values as well, not only in
                // expandable-string values.
                dataString = Environment.ExpandEnvironmentVariables(dataString);
            }

            return dataString;
        }

        /// <summary>
        /// Gets a value from registry key. Return null if something failed
        /// or there is no value.
        /// </summary>
        /// <param name="registryKey">Registry key with path at which to look for value.</param>
        /// <param name="registryValue">The registry value.</param>
        /// <returns>
        /// the string data, otherwise null
        /// </returns>
        public static object GetValue(string registryKey, string registryValue)
        {
            if (registryKey == null)
            {
                throw new ArgumentNullException("registryKey", "Value must not be null.");
            }

            if (registryValue == null)
            {
                throw new ArgumentNullException("registryValue", "Value must not be null.");
            }

            // Return data has to be initialized to null
            object data = null;

            // An empty key name returns null without touching the registry.
            if (registryKey != null && registryKey.Length > 0)
            {
                RegistryKey regRoot = null;
                RegistryKey regKey = null;

                try
                {
                    // Open registry and get subkey part (local key name)
                    string localName = LocalKeyName(registryKey);
                    regRoot = OpenRegistry(registryKey);

                    // Null is also returned when the root is not recognised or nothing follows the
                    // root.
                    if (regRoot != null && localName != null && localName.Length > 0)
                    {
                        // get the value from the key - possibly designed for 64 bit
                        regKey = regRoot.OpenSubKey(localName);

                        // Get the desired value if everything is okay
                        if (regKey != null)
                        {
                            // A missing value gives null.
                            data = regKey.GetValue(registryValue);
                        }
                    }
                }
                catch (NullReferenceException)
                {
                    // This means that the above operation didn't create a registry key
                    data = null;
                }
                catch (ArgumentException)
                {
                    // This means that the string we send into the registry doesn't match
                    // the subkey structure of the base key (ClassesRoot, LocalMachine, etc...)
                    data = null;
                }
                finally
                {
                    // Both keys are closed in finally, so a caught exception still releases the
                    // handles. A SecurityException is not caught here and reaches the caller.
                    if (regKey != null)
                    {
                        regKey.Close();
                    }

                    if (regRoot != null)
                    {
                        regRoot.Close();
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Wrapper for getvalue of registry key,
        /// to add exception handlers and return false in case
        /// of requirement not fit
        /// </summary>
        /// <param name="registryKey">registry key</param>
        /// <param name="valueName">value name</param>
        /// <param name="data">out data</param>
        /// <returns>succeeded or not</returns>
        public static bool GetValue(RegistryKey registryKey, string valueName, out object data)
        {
            if (registryKey == null)
            {
                throw new ArgumentNullException("registryKey", "Value must not be null.");
            }

            if (valueName == null)
            {
                throw new ArgumentNullException("valueName", "Value must not be null.");
            }

            bool returnValue = false;
            data = null;
            if (registryKey != null && valueName != null)
            {
                try
                {
                    data = registryKey.GetValue(valueName);
                    // True means the call did not throw. data is null when the value does not
                    // exist.
                    returnValue = true;
                }
                catch (ArgumentException)
                {
                    returnValue = false;
                }
                catch (System.Security.SecurityException)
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
        /// Wrapper for OpenSubkey for registry key, to add exception handlers
        /// and return false in case of requirement not fit
        /// </summary>
        /// <param name="baseKey">base registry key</param>
        /// <param name="name">key name</param>
        /// <param name="subKey">the outpu subkey</param>
        /// <returns>opened subkey</returns>
        public static bool OpenSubKey(RegistryKey baseKey, string name, out RegistryKey subKey)
        {
            if (baseKey == null)
            {
                throw new ArgumentNullException("baseKey", "Value must not be null.");
            }

            if (name == null)
            {
                throw new ArgumentNullException("name", "Value must not be null.");
            }

            bool returnValue = false;
            subKey = null;
            if (baseKey != null && name != null)
            {
                try
                {
                    subKey = baseKey.OpenSubKey(name);
                    // True is returned even when the subkey does not exist, and subKey is then
                    // null. The caller owns a non-null subKey and has to close it.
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
                catch (System.Security.SecurityException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper for getvaluenames of registry key.
        /// to add exception handlers and return false in case
        /// of requirement not fit
        /// </summary>
        /// <param name="key">actual registry key</param>
        /// <param name="valueNames">out value names</param>
        /// <returns>succeeded or not</returns>
        public static bool GetValueNames(RegistryKey key, out string[] valueNames)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key", "Value must not be null.");
            }

            bool returnValue = false;
            valueNames = null;
            if (key != null)
            {
                try
                {
                    // An empty array means the key has no values.
                    valueNames = key.GetValueNames();
                    returnValue = true;
                }
                catch (ObjectDisposedException)
                {
                    returnValue = false;
                }
                catch (System.Security.SecurityException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Wrapper for getsubkeynames of registry key.
        /// to add exception handlers and return false in case
        /// of requirement not fit
        /// </summary>
        /// <param name="key">actualr registry key</param>
        /// <param name="keyNames">out key names</param>
        /// <returns>succeeded or not</returns>
        public static bool GetSubKeyNames(RegistryKey key, out string[] keyNames)
        {
            bool returnValue = false;
            keyNames = null;
            // Unlike the other wrappers, a null key returns false instead of throwing.
            if (key != null)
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
                catch (System.Security.SecurityException)
                {
                    returnValue = false;
                }
            }

            return returnValue;
        }
    }
}
