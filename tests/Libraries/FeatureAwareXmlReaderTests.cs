/*
 * Checks the reader that FeatureAwareXmlReader.Create wraps around a plain XmlReader. Given a
 * feature set and the element names to check, it drops each listed element whose featureDependency
 * attribute is not met, together with its content and children. A fixed stub feature set supplies
 * the states, and ReadIds collects the id attribute of every element the wrapped reader still
 * returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Siemens.Automation.Features;
using Xunit;

namespace Siemens.Automation.Tests.Libraries
{
    public class FeatureAwareXmlReaderTests
    {
        /// <summary>
        /// Feature states given by the test: On is enabled, Off is disabled.
        /// </summary>
        private sealed class States : IFeatureSet
        {
            /// <summary>
            /// Any id other than On or Off is unknown and throws, which the second test relies on.
            /// </summary>
            public bool IsEnabled(string featureId)
            {
                if (featureId == "On") return true;
                if (featureId == "Off") return false;
                throw new UnknownFeatureException(featureId);
            }
        }

        /// <summary>
        /// Only elements whose names are in elementNames have their featureDependency checked; all
        /// other elements pass through unchanged.
        /// </summary>
        private static List<string> ReadIds(string xml, params string[] elementNames)
        {
            var ids = new List<string>();
            using (XmlReader reader = FeatureAwareXmlReader.Create(XmlReader.Create(new StringReader(xml)), new States(), new HashSet<string>(elementNames)))
            {
                while (reader.Read())
                {
                    // GetAttribute returns null when the attribute is absent, so elements without
                    // an id are not counted.
                    if (reader.NodeType == XmlNodeType.Element && reader.GetAttribute("id") != null)
                    {
                        ids.Add(reader.GetAttribute("id"));
                    }
                }
            }

            return ids;
        }

        [Fact]
        public void ElementsWhoseFeatureDependencyIsNotMetAreSkipped()
        {
            const string xml =
                "<Root>" +
                "<Item id='1' featureDependency='On'/>" +
                "<Item id='2' featureDependency='Off'><Item id='2a'/></Item>" +
                "<Item id='3' featureDependency='!Off'/>" +
                "<Item id='4' featureDependency='!On'>text</Item>" +
                "<Item id='5' featureDependency='Off'/>" +
                "<Other id='6' featureDependency='Off'/>" +
                "<Item id='7'/>" +
                "<Item id='8' featureDependency='Off'/>" +
                "</Root>";

            // 2 (with its child), 4, 5 and 8 are skipped, also when they follow each other or close
            // the document; Other is not among the names to check.
            Assert.Equal(new[] { "1", "3", "6", "7" }, ReadIds(xml, "Item"));
        }

        [Fact]
        public void AnUnknownFeatureInADependencyIsReported()
        {
            // Negation does not hide an unknown feature; the lookup still throws.
            Assert.Throws<UnknownFeatureException>(() => ReadIds("<Root><Item id='1' featureDependency='!Nothing'/></Root>", "Item"));
        }
    }
}
