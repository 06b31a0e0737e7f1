/*
 * Checks that licence requests are refused in this environment, both through the licensing facade
 * and through the feature library's licence pool. A shared helper makes a grant, a free, a search
 * and a master-key lookup, and expects each one to return the same error code with empty outputs.
 * One test runs the helper with nothing registered. Another first registers a temporary folder
 * that holds an empty client-API file named for the process bitness, then expects a connection
 * error, and afterwards restores the registry and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Siemens.Automation.Features;
using Siemens.Automation.Licensing.Alm;
using Xunit;

namespace Siemens.Automation.Tests.Libraries
{
    /// <summary>
    /// The licence manager's client API does not exist here: every licence call is refused.
    /// </summary>
    public class LicensingTests
    {
        private const string GlobalKey = @"Software\SIEMENS\AUTSW\Global";

        /// <summary>
        /// Only when apiPresent is false does it also check the result byte passed by ref, which
        /// must report the library as not loaded. With the API present, that byte is not checked.
        /// </summary>
        private static void AssertEveryCallReturns(ApiErrorCode expected, bool apiPresent)
        {
            var facade = new Facade();
            byte result = 0;
            KeyDescription key;
            Assert.Equal((int)expected, facade.GrantLicense(CultureInfo.InvariantCulture, 1, "App", "V1.0", string.Empty, "S-1-5-21-1", "user", null,
                                                            GrantModes.NoTrial | GrantModes.NoErrorBox, true, ref result, out key));
            Assert.Null(key);
            if (!apiPresent)
            {
                Assert.Equal((byte)DllResult.DLL_NOT_LOADED, result);
            }

            result = 0;
            Assert.Equal((int)expected, facade.FreeLicense(CultureInfo.InvariantCulture, 1, "App", "V1.0", ref result));

            IList<KeyDescription> keys;
            Assert.Equal((int)expected, facade.SearchLicense(CultureInfo.InvariantCulture, "*", "station", "user", "App",
                                                             KeyBaseType.Single, KeySubType.Unlimited, KeySearchState.All, out keys));
            Assert.Null(keys);

            // On refusal the master key comes back as an empty string, not null.
            string masterKey;
            Assert.Equal((int)expected, facade.GetMlkStringByProperty("*", out masterKey));
            Assert.Equal(string.Empty, masterKey);
        }

        [Fact]
        public void WithoutTheLicenceManagerEveryCallIsRefused()
        {
            AssertEveryCallReturns(ApiErrorCode.ALME_NOT_LOADED, false);
        }

        [Fact]
        public void WhereTheLicenceManagerIsRegisteredItsStandInRefusesEveryCall()
        {
            string shared = Path.Combine(Path.GetTempPath(), "alm-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(shared, "SWS"));
            File.WriteAllText(Path.Combine(shared, "SWS", Environment.Is64BitProcess ? "almapicli64x.dll" : "almapiclix.dll"), string.Empty);
            // Records whether the parent key already existed. If this test created it, cleanup
            // deletes the whole tree; otherwise it removes only the Global subkey the test wrote,
            // leaving the other keys under the parent untouched.
            bool created = Registry.LocalMachine.OpenSubKey(@"Software\SIEMENS") == null;
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(GlobalKey))
                {
                    key.SetValue("SharedPath", shared);
                }

                // The requests now go through a session to the API, which cannot reach a licence service.
                AssertEveryCallReturns(ApiErrorCode.ALME_API_COULDNOT_CONNECT, true);
            }
            finally
            {
                if (created)
                {
                    Registry.LocalMachine.DeleteSubKeyTree(@"Software\SIEMENS", false);
                }
                else
                {
                    Registry.LocalMachine.OpenSubKey(@"Software\SIEMENS\AUTSW", true)?.DeleteSubKeyTree("Global", false);
                }

                Directory.Delete(shared, true);
            }
        }

        [Fact]
        public void TheFeatureLicencePoolGrantsNoLicence()
        {
            Assembly features = typeof(FeatureSet).Assembly;
            // Both types are looked up by name and created by reflection. The true argument to
            // CreateInstance allows a non-public constructor. The static public Check method is
            // then invoked with the pool and must return false.
            object pool = Activator.CreateInstance(features.GetType("Siemens.Automation.Features.Core.AlmLicensePool", true), true);
            MethodInfo check = features.GetType("Siemens.Automation.Features.Core.LicenseChecker", true).GetMethod("Check", BindingFlags.Public | BindingFlags.Static);

            Assert.False((bool)check.Invoke(null, new[] { pool }));
        }
    }
}
