/*
 * Writes a fixed exception-service settings file once, in the static constructor, then asks
 * ExceptionService.ExceptionCaught whether an exception should be rethrown under the profiles it
 * names. The profiles exercise a direct rule, a rule for a base exception type, a rule inherited
 * from a base profile, self-closing elements, and the fallback for unknown profiles and
 * exceptions. The last test reaches the assembly's internal XmlHelper and ExceptionProfileManager
 * by reflection to check that the schema rejects a rule without its Trace and DebugMessage
 * attributes.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using Siemens.Automation.CommonTrace.TraceIntegrationDotNet;
using Xunit;

namespace Siemens.Automation.Tests.Trace
{
    /// <summary>
    /// The exception service reads its profiles from meta/ExceptionHandler beside the folder of the trace assembly.
    /// </summary>
    public class ExceptionServiceTests
    {
        /// <summary>
        /// Strict rethrows InvalidOperationException; Lenient takes Strict as base and adds
        /// ArgumentException without rethrow; Empty and Quiet are self-closing or hold a
        /// self-closing rule, placed between others so a misread end tag would lose the profiles
        /// after them.
        /// </summary>
        private const string Settings =
            "<ExceptionService>" +
            "<ExceptionProfile Name='Strict'>" +
            "<ExceptionRule ExceptionType='System.InvalidOperationException' Rethrow='true' Trace='true' DebugMessage='false'></ExceptionRule>" +
            "</ExceptionProfile>" +
            "<ExceptionProfile Name='Lenient' BaseProfile='Strict'>" +
            "<ExceptionRule ExceptionType='System.ArgumentException' Rethrow='false' Trace='true' DebugMessage='false'><TraceMessage>ignored</TraceMessage></ExceptionRule>" +
            "</ExceptionProfile>" +
            "<ExceptionProfile Name='Empty'/>" +
            "<ExceptionProfile Name='Quiet'>" +
            "<ExceptionRule ExceptionType='System.IO.IOException' Rethrow='false' Trace='true' DebugMessage='false'/>" +
            "</ExceptionProfile>" +
            "<ExceptionProfile Name='Last'>" +
            "<ExceptionRule ExceptionType='System.TimeoutException' Rethrow='false' Trace='true' DebugMessage='false'/>" +
            "</ExceptionProfile>" +
            "</ExceptionService>";

        /// <summary>
        /// xUnit builds a test class instance per test, so this static constructor runs once,
        /// before the first test body.
        /// </summary>
        static ExceptionServiceTests()
        {
            string traceDir = Path.GetDirectoryName(typeof(ExceptionService).Assembly.Location);
            // Steps up one folder from the assembly: for an assembly in /x/bin the file goes to
            // /x/meta/ExceptionHandler.
            string settingsDir = Path.Combine(Path.GetDirectoryName(traceDir), "meta", "ExceptionHandler");
            Directory.CreateDirectory(settingsDir);
            File.WriteAllText(Path.Combine(settingsDir, "Automation-CommonTrace-ExceptionService-Settings.xml"), Settings);
        }

        [Fact]
        public void ProfilesDecideWhetherToRethrow()
        {
            // The return value is the matching rule's Rethrow flag: Strict's rule says true.
            Assert.True(ExceptionService.ExceptionCaught(new InvalidOperationException(), "Strict"));
            Assert.False(ExceptionService.ExceptionCaught(new ArgumentException(), "Lenient"));
            // A derived exception finds its base type's rule; a rule missing in a profile is taken from its base profile.
            Assert.False(ExceptionService.ExceptionCaught(new ArgumentNullException(), "Lenient", "Test"));
            // Lenient has no rule for InvalidOperationException, so Strict's rule answers true.
            Assert.True(ExceptionService.ExceptionCaught(new InvalidOperationException(), "Lenient"));
        }

        [Fact]
        public void SelfClosingProfilesAndRulesEndWhereTheyStand()
        {
            // Quiet follows the self-closing Empty profile and Last is the final profile; each
            // answering false from its own rule shows neither was skipped.
            Assert.False(ExceptionService.ExceptionCaught(new IOException(), "Quiet"));
            Assert.False(ExceptionService.ExceptionCaught(new TimeoutException(), "Last"));
        }

        [Fact]
        public void UnknownProfileOrExceptionGetsDefaultRule()
        {
            // Both an unknown profile and a known profile without a matching rule fall back to a
            // rule that rethrows.
            Assert.True(ExceptionService.ExceptionCaught(new IOException(), "NoSuchProfile"));
            Assert.True(ExceptionService.ExceptionCaught(new IOException(), "Strict"));
        }

        [Fact]
        public void SettingsThatFailTheSchemaAreRefused()
        {
            const string missingFlag = "<ExceptionService><ExceptionProfile Name='P'><ExceptionRule ExceptionType='System.Exception' Rethrow='true' /></ExceptionProfile></ExceptionService>";
            Type helper = typeof(ExceptionService).Assembly.GetType("Siemens.Automation.CommonTrace.TraceIntegrationDotNet.XmlHelper");
            string schemaPath = (string)typeof(ExceptionService).Assembly
                .GetType("Siemens.Automation.CommonTrace.TraceIntegrationDotNet.ExceptionProfileManager")
                .GetProperty("GetSchemaStreamPath", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            // WrapWithValidatingReader wraps the reader to validate against the schema at
            // schemaPath; errors surface only while reading.
            var reader = (XmlReader)helper.GetMethod("WrapWithValidatingReader", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { XmlReader.Create(new StringReader(missingFlag)), schemaPath });

            // The loop reads the whole document so validation reaches the incomplete rule and
            // throws.
            Assert.Throws<XmlSchemaValidationException>(() => { while (reader.Read()) { } });
        }
    }
}
