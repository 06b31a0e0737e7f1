/*
 * Checks how FeatureSet.Current reads the feature documents of an installation and answers
 * IsEnabled. Each test writes documents into a new Installation and creates a FeatureWorker there.
 * The worker runs in that installation's domain and returns plain strings, so states and
 * exceptions cross back as text. The cases cover the defaults, the refused saved states, an
 * unknown id, a schema failure and an id defined twice.
 */
using System;
using System.IO;
using System.Reflection;
using Siemens.Automation.Features;
using Siemens.Automation.FileIO;
using Xunit;

namespace Siemens.Automation.Tests.Libraries
{
    /// <summary>
    /// FeatureSet.Current reads the installation's Meta/Features/*.xml once per application domain,
    /// so each case runs in a fresh installation.
    /// </summary>
    public class FeatureSetTests
    {
        /// <summary>
        /// Feature documents must use this namespace for the schema to apply.
        /// </summary>
        private const string Namespace = "http://www.siemens.example/Automation/2016/Features";

        /// <summary>
        /// Wraps Feature elements in a Features root of that namespace.
        /// </summary>
        private static string Features(string body)
        {
            return "<Features xmlns='" + Namespace + "'>" + body + "</Features>";
        }

        [Fact]
        public void FeaturesAreOnOffOrUnknown_AndSavedStatesNeedALicence()
        {
            using (var installation = new Installation())
            {
                installation.WriteFile("Meta/Features/Product.xml", Features(
                    "<Feature id='On' description='d' url='http://localhost/on' default='Enabled' kind='Product'/>" +
                    "<Feature id='Off' description='d' url='http://localhost/off' default='Disabled'/>" +
                    "<Feature id='NoDefault' description='d' url='http://localhost/none'/>"));

                var worker = installation.Create<FeatureWorker>();
                // Saved states that turn both features round; the licence check refuses here, so they are not applied.
                string settings = worker.SaveStates("{\"On\":\"Disabled\",\"Off\":\"Enabled\"}");
                try
                {
                    // On has default Enabled and Off has Disabled; NoDefault, which has no default
                    // attribute, reads as disabled.
                    Assert.Equal("True False False", worker.IsEnabled("On", "Off", "NoDefault"));
                    Assert.StartsWith(typeof(UnknownFeatureException).FullName + ": The feature with the specified ID 'Missing'", worker.IsEnabled("Missing"));
                }
                finally
                {
                    // The folder SaveStates wrote into is deleted whether or not the assertions
                    // pass.
                    Directory.Delete(settings, true);
                }
            }
        }

        [Fact]
        public void AFeatureDocumentFailingItsSchemaMakesTheSetInvalid()
        {
            using (var installation = new Installation())
            {
                installation.WriteFile("Meta/Features/Good.xml", Features("<Feature id='A' description='d' url='http://localhost/a'/>"));
                // Bad.xml lacks url and has a default value outside the allowed set.
                installation.WriteFile("Meta/Features/Bad.xml", Features("<Feature id='B' description='d' default='Sometimes'/>"));

                // A is valid in Good.xml, yet the lookup still fails, because one bad document
                // makes the whole set invalid.
                string result = installation.Create<FeatureWorker>().IsEnabled("A");

                Assert.StartsWith(typeof(InvalidFeatureSetException).FullName + ": The feature document '", result);
                Assert.Contains("Bad.xml", result);
                // Every problem of the document is reported: the missing url and the unknown default.
                Assert.Contains("url", result);
                Assert.Contains("Sometimes", result);
            }
        }

        [Fact]
        public void AnIdDefinedTwiceMakesTheSetInvalid()
        {
            using (var installation = new Installation())
            {
                installation.WriteFile("Meta/Features/One.xml", Features("<Feature id='A' description='d' url='http://localhost/a'/>"));
                // The same id in two separate documents counts as a duplicate, even though the url
                // and default differ.
                installation.WriteFile("Meta/Features/Two.xml", Features("<Feature id='A' description='d' url='http://localhost/b' default='Enabled'/>"));

                string result = installation.Create<FeatureWorker>().IsEnabled("A");

                // The bracketed name comes from IsEnabled's formatting of the inner exception.
                Assert.Equal(typeof(InvalidFeatureSetException).FullName + ": The feature ID 'A' is defined multiple times. (DuplicateFeatureIdException)", result);
            }
        }
    }

    /// <summary>
    /// Runs in the installation's application domain.
    /// </summary>
    public sealed class FeatureWorker : MarshalByRefObject
    {
        /// <summary>
        /// The states of the features, space separated, or the exception the first lookup throws.
        /// </summary>
        public string IsEnabled(params string[] featureIds)
        {
            // The first failing lookup ends the loop, so the result is either every state or a
            // single error text.
            try
            {
                var states = new string[featureIds.Length];
                for (int i = 0; i < featureIds.Length; i++)
                {
                    // bool.ToString gives "True" or "False"; example: On, Off yields "True False".
                    states[i] = FeatureSet.Current.IsEnabled(featureIds[i]).ToString();
                }

                return string.Join(" ", states);
            }
            catch (Exception ex)
            {
                // The inner exception's type name is appended only when there is one; the messages
                // themselves are not.
                string inner = ex.InnerException == null ? string.Empty : " (" + ex.InnerException.GetType().Name + ")";
                return ex.GetType().FullName + ": " + ex.Message + inner;
            }
        }

        /// <summary>
        /// Writes Config.json into the settings folder the feature set reads and returns that folder.
        /// </summary>
        public string SaveStates(string json)
        {
            // The environment type is looked up by name with throwOnError true, so a missing type
            // throws here rather than returning null.
            Type environmentType = typeof(FeatureSet).Assembly.GetType("Siemens.Automation.Features.Core.FeatureEnvironment", true);
            // The static Default field holds the environment instance whose settings directory the
            // feature set reads.
            object environment = environmentType.GetField("Default", BindingFlags.Public | BindingFlags.Static).GetValue(null);
            var settings = (IWriteableDirectory)environmentType.GetProperty("SettingsDirectory").GetValue(environment);
            // Creates the settings directory itself so that the file can be written into it.
            settings.CreateDirectory(".");
            // DiagnosticsPath is the directory's path on disk, so plain File calls can write
            // there.
            File.WriteAllText(Path.Combine(settings.DiagnosticsPath, "Config.json"), json);
            return settings.DiagnosticsPath;
        }
    }
}
