/*
 * Runs grant, free and search requests against one ALM API session. Each public call builds an XML
 * request document, passes its OuterXml with the session id to AlmAPILoader.AlmExec, parses the
 * reply and turns its result element into an AlmResult through TryGetCompleteResult. Grant
 * requests carry a client exchange blob in caller_data; on success the reply's grant_data_r is
 * decrypted with the reply's api_data blob into a key description. Searches place clause elements
 * under a filter element, and under a group element for the all-master-license lookup, and may
 * append found keys to the parameters' LicenseKeyDescriptions. The constructor obtains the session
 * id and Dispose releases it, then tells the owner through the callback.
 */
using Siemens.Automation.Basics.Licensing;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml;

namespace Siemens.Automation.Licensing.Alm
{
    /// <summary>
    /// Two sessions are equal when their ALM session ids match, and the hash is that id cast to
    /// int.
    /// </summary>
    internal sealed class AlmSession : IDisposable, IEquatable<AlmSession>
    {
        /// <summary>
        /// Written by AlmSessionInit in the constructor and sent with every AlmExec call.
        /// </summary>
        private readonly uint m_SessionId;
        private readonly AlmAPILoader m_AlmApiLoader;
        /// <summary>
        /// Invoked once from Dispose with this session; AlmWrapper passes its RemoveSession here.
        /// </summary>
        private readonly Action<AlmSession> m_SessionGetDestroyedCallback;

        /// <summary>
        /// Sends one grant request and returns the API code together with the data from
        /// grant_result/result. The ExchangeBlobs instance spans the whole call because the same
        /// object exports caller_data and later decrypts the answer; the using block disposes it on
        /// every exit, including exceptions.
        /// </summary>
        public AlmResult GrantLicense(AlmGrantParameters parameters)
        {
            if (parameters.IsInvalid)
            {
                throw new ArgumentException("some parameters or all parameters are null", "parameters");
            }

            using (var clientBlob = new AlmCrypto.ExchangeBlobs())
            {
                var grantXmlDocument = CreateGrantXmlDocument(parameters, clientBlob);

                string resultString = null;
                var ret = m_AlmApiLoader.AlmExec(m_SessionId, grantXmlDocument.OuterXml, ref resultString);
                // A failed call with no reply text cannot be parsed, so only the API code is
                // returned, with error code Ok, empty text and severity 0.
                if (ret != ApiErrorCode.ALME_OK && string.IsNullOrEmpty(resultString))
                {
                    return new AlmResult(ret, 0, string.Empty, 0);
                }

                // A failed call that still returned XML keeps its error details. A malformed reply
                // makes LoadXml throw XmlException.
                var xmlDoc = GetResultXmlDocument(resultString);
                var almResult = xmlDoc.TryGetCompleteResult(ret);

                if (ret != ApiErrorCode.ALME_OK)
                {
                    return almResult;
                }

                // Decryption runs on every successful grant, whether or not descriptions are
                // wanted. A reply without api_data or grant_data_r therefore throws here.
                var plainTextData = DecodeResultXmlDocument(xmlDoc, clientBlob);
                if (ret == ApiErrorCode.ALME_OK && parameters.FillLicenseDescriptions)
                {
                    // The decrypted root element becomes one KeyDescription appended to the list;
                    // earlier entries stay.
                    parameters.LicenseKeyDescriptions.Add(plainTextData.DocumentElement.ToKeyDescription());
                }

                return almResult;
            }
        }

        /// <summary>
        /// Calls all internal methods for the decoding from base64 and decrypting the result xml document. Output will be a plain text result document.
        /// </summary>
        [SuppressMessage("Siemens.Security", "TIA0003:XmlDocumentLoad", Justification = "This issue has to be reviewed, if a reference to the Utilities.csproj is acceptable")]
        private static XmlDocument DecodeResultXmlDocument(XmlDocument xDocGrantR, AlmCrypto.ExchangeBlobs clientBlob)
        {
            // Paths are relative to the root element, so api_data and grant_data_r must be its
            // direct children. If either is missing, SelectSingleNode returns null and reading
            // InnerText throws NullReferenceException.
            var xmlNodeApiData = xDocGrantR.DocumentElement.SelectSingleNode("api_data");

            // The reply's blob is imported into the same ExchangeBlobs whose export blob went out
            // as caller_data, and this must happen before DecryptData uses that object.
            clientBlob.setImportBlob(xmlNodeApiData.InnerText);
            var xmlNodeGrantData = xDocGrantR.DocumentElement.SelectSingleNode("grant_data_r");

            string plainTextResultXml = clientBlob.DecryptData(xmlNodeGrantData.InnerText);
            var plainTextXmlDocument = new XmlDocument();
            // The decrypted text must itself be well-formed XML, otherwise LoadXml throws.
            plainTextXmlDocument.LoadXml(plainTextResultXml);

            return plainTextXmlDocument;
        }

        /// <summary>
        /// Builds a grant root element with LANGUAGE_ID, MODUL_ID, VERSION and optional attributes,
        /// then an optional pclist child, then a final caller_data child.
        /// </summary>
        private XmlDocument CreateGrantXmlDocument(AlmGrantParameters parameters, AlmCrypto.ExchangeBlobs clientBlob)
        {
            var grantXmlDocument = new XmlDocument();
            grantXmlDocument.CreateXmlDeclaration("1.0", "UTF-16LE", null);

            var grantElement = grantXmlDocument.CreateElement("grant");
            // The LCID is written in decimal, e.g. en-US gives "1033".
            grantElement.SetAttribute("LANGUAGE_ID", parameters.CultureInfo.LCID.ToString());
            grantElement.SetAttribute("MODUL_ID", parameters.ModulId);
            grantElement.SetAttribute("VERSION", parameters.Version);

            // Every optional value whose ToString text is non-empty becomes an attribute named
            // after its key.
            foreach (var element in parameters.OptionalParameters)
            {
                var value = element.Value?.ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    grantElement.SetAttribute(element.Key.ToString(), value);
                }
            }

            // FLAGS and PARENT_WND are rewritten in hex after the loop, replacing the decimal text
            // it set: FLAGS = 33 (NagBoxEnabled | NoErrorBox) first becomes "33", then "0x21". A
            // stored value of another kind, such as a string, makes the unboxing cast throw
            // InvalidCastException.
            if (parameters.OptionalParameters.TryGetValue(GrantParameterNames.FLAGS, out object flags))
            {
                var flagValue = (int)flags;
                grantElement.SetAttribute(GrantParameterNames.FLAGS.ToString(), $"0x{flagValue:X}");
            }

            if (parameters.OptionalParameters.TryGetValue(GrantParameterNames.PARENT_WND, out object pwnd))
            {
                // Example: a handle value of 6699 is written as "0x1A2B".
                var parentWnd = (long)pwnd;
                grantElement.SetAttribute(GrantParameterNames.PARENT_WND.ToString(), $"0x{parentWnd:X}");
            }

            grantXmlDocument.AppendChild(grantElement);

            // Child elements are built only when the value is a string[]. Each entry becomes a PC
            // element with a name attribute inside pclist, so {"A","B"} gives two PC children.
            if (parameters.OptionalParameters.TryGetValue(GrantParameterNames.pclist, out object obj))
            {
                if (obj is string[] pclist)
                {
                    var pcListNode = grantXmlDocument.CreateNode(XmlNodeType.Element, GrantParameterNames.pclist.ToString(), string.Empty);

                    foreach (var pc in pclist)
                    {
                        var pcNode = grantXmlDocument.CreateElement("PC", string.Empty);
                        pcNode.SetAttribute("name", pc);
                        pcListNode.AppendChild(pcNode);
                    }

                    grantXmlDocument.DocumentElement.AppendChild(pcListNode);
                }
            }

            // Appended after pclist, so caller_data is the root's last child. Its text is the
            // export blob of the same ExchangeBlobs that DecodeResultXmlDocument later uses.
            var callerNode = grantXmlDocument.CreateElement("caller_data");
            callerNode.InnerText = clientBlob.getExportBlob();
            grantElement.AppendChild(callerNode);

            return grantXmlDocument;
        }

        /// <summary>
        /// Any-match search: clauses are joined with operator OR and icase true, and the state
        /// parameter is left out of the filter.
        /// </summary>
        public AlmResult SearchLicensesMatches(AlmSearchParameters searchParameters)
        {
            if (searchParameters.IsInvalid)
            {
                throw new ArgumentException("some parameters or all parameters are null", "searchParameters");
            }

            var xmlDoc = CreateSearchTemplate(searchParameters.GetSource());
            var filterElement = AddFilterElementAttributes("OR", "true", xmlDoc);

            return SearchInternal(searchParameters, xmlDoc, filterElement);
        }

        /// <summary>
        /// All-match counterpart of SearchLicensesMatches with operator AND; validation happens
        /// inside CreateExactMatchSearchTemplate.
        /// </summary>
        public AlmResult SearchLicensesExact(AlmSearchParameters searchParameters)
        {
            var (xmlDoc, andElement) = CreateExactMatchSearchTemplate(searchParameters);
            return SearchInternal(searchParameters, xmlDoc, andElement);
        }

        /// <summary>
        /// Looks up one master license key. result receives the reply's OuterXml, or an empty
        /// string for an empty reply, and stays null when no request was sent.
        /// </summary>
        public AlmResult GetSingleMasterLicenseInformation(AlmSearchParameters searchParameters, out string result)
        {
            var (xmlDoc, andElement) = CreateExactMatchSearchTemplate(searchParameters);

            var almResult = SearchMlkInformation(searchParameters, xmlDoc, andElement, out string resultString);
            result = resultString;
            return almResult;
        }

        /// <summary>
        /// The request has the shape search, sources, then filter operator="AND" icase="true",
        /// holding a group operator="OR" and a clause type="4". A key therefore matches when it
        /// equals any listed value and has type Enterprise; e.g. a licensekey list {"K1","K2"}
        /// gives two clauses in the group.
        /// </summary>
        public AlmResult GetAllMasterLicenseInformation(AlmSearchParameters searchParameters, out string result)
        {
            if (searchParameters.IsInvalid)
            {
                throw new ArgumentException("some parameters or all parameters are null", "searchParameters");
            }

            // The group element must be created here because AddGroupElementAttribute finds it
            // with filter//group.
            var xmlDoc = CreateSearchTemplate(searchParameters.GetSource(), true);
            var filterElement = AddFilterElementAttributes("AND", "true", xmlDoc);
            var groupElement = AddGroupElementAttribute("OR", xmlDoc);

            var action = SearchForAllMlkInformation(searchParameters, xmlDoc, filterElement, groupElement, out string resultString);
            result = resultString;
            return action;
        }

        /// <summary>
        /// Creates one source element per name, in list order, then one filter element, which gets
        /// an empty group child when isGroupElementRequired is true. The XPath lookups that follow
        /// depend on this shape.
        /// </summary>
        private static XmlDocument CreateSearchTemplate(IList<string> sourcesList, bool isGroupElementRequired = false)
        {
            var xmlDoc = new XmlDocument();
            var searchTemplate = xmlDoc.CreateElement("search", "");
            xmlDoc.AppendChild(searchTemplate);
            foreach (var source in sourcesList)
            {
                var sourceElement = xmlDoc.CreateElement("source");
                sourceElement.SetAttribute("NAME", source);
                searchTemplate.AppendChild(sourceElement);
            }

            var filterElement = xmlDoc.CreateElement("filter");
            searchTemplate.AppendChild(filterElement);

            if (isGroupElementRequired)
            {
                var groupElement = xmlDoc.CreateElement("group");
                filterElement.AppendChild(groupElement);
            }

            return xmlDoc;
        }

        private static XmlElement AddFilterElementAttributes(string operatorValue, string icase, XmlDocument xmlDoc)
        {
            // The lookup is relative to the root search element, where CreateSearchTemplate always
            // placed a filter. All three callers pass "true" for icase.
            var filterElement = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("filter");
            filterElement.SetAttribute("operator", operatorValue);
            filterElement.SetAttribute("icase", icase);
            return filterElement;
        }

        private static XmlElement AddGroupElementAttribute(string operatorValue, XmlDocument xmlDoc)
        {
            // filter//group finds a group at any depth below filter. It exists only when the
            // template was built with isGroupElementRequired true; otherwise the cast yields null
            // and SetAttribute throws NullReferenceException.
            var groupElement = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("filter//group");
            groupElement.SetAttribute("operator", operatorValue);
            return groupElement;
        }

        /// <summary>
        /// Validates the parameters and returns the template with its filter set to AND. Both the
        /// exact-match search and the single master license lookup use it.
        /// </summary>
        private (XmlDocument xmlDoc, XmlElement andElement) CreateExactMatchSearchTemplate(AlmSearchParameters searchParameters)
        {
            if (searchParameters.IsInvalid)
            {
                throw new ArgumentException("some parameters or all parameters are null", "searchParameters");
            }

            var xmlDoc = CreateSearchTemplate(searchParameters.GetSource());
            var filterElement = AddFilterElementAttributes("AND", "true", xmlDoc);
            return (xmlDoc, filterElement);
        }

        private AlmResult SearchMlkInformation(AlmSearchParameters searchParameters, XmlDocument xmlDoc, XmlElement filterElement, out string resultString)
        {
            resultString = null;
            // Only the first optional parameter is inspected. It must be licensekey with a
            // non-null value, otherwise no request is sent and an empty OK result is returned.
            var keyValuePair = searchParameters.OptionalParameters.FirstOrDefault();
            if (keyValuePair.Key == SearchParameterNames.licensekey && keyValuePair.Value != null)
            {
                // All optional parameters are written as clauses, not just the first.
                AddSearchParametersToFilterForSingleMlk(searchParameters, xmlDoc, filterElement);
                var ret = ExecuteAlmApi(xmlDoc, ref resultString);
                var xmlDocResult = GetResultXmlDocument(resultString);
                // resultString is replaced by the parsed document's OuterXml, which is an empty
                // string for an empty reply.
                resultString = xmlDocResult.OuterXml;
                return xmlDocResult.TryGetCompleteResult(ret);
            }

            return GetDefaultAlmResult();
        }

        private AlmResult SearchForAllMlkInformation(AlmSearchParameters searchParameters, XmlDocument xmlDoc, XmlElement filterElement, XmlElement groupElement, out string resultString)
        {
            resultString = null;
            // The first optional parameter's value must be an IList<string> with at least one
            // entry; otherwise no request is sent and an empty OK result is returned.
            var keyValuePair = searchParameters.OptionalParameters.FirstOrDefault();
            var value = keyValuePair.Value as IList<string>;
            if (value != null && value.Count >= 1)
            {
                AddSearchParametersToGroup(searchParameters, xmlDoc, groupElement);
                // Enterprise becomes hex "4". The clause sits beside the group, so the AND filter
                // demands both conditions.
                var clauseElement = CreateClauseElement(xmlDoc, SearchParameterNames.type.ToString(),
                                                        ConvertEnumToHexadecimal(SearchType.Enterprise));
                filterElement.AppendChild(clauseElement);

                var ret = ExecuteAlmApi(xmlDoc, ref resultString);
                var xmlDocResult = GetResultXmlDocument(resultString);
                resultString = xmlDocResult.OuterXml;
                return xmlDocResult.TryGetCompleteResult(ret);
            }

            return GetDefaultAlmResult();
        }

        private AlmResult SearchInternal(AlmSearchParameters searchParameters, XmlDocument xmlDoc, XmlElement filterElement)
        {
            AddSearchParametersToFilter(searchParameters, xmlDoc, filterElement);
            string resultString = null;
            var ret = ExecuteAlmApi(xmlDoc, ref resultString);

            // An empty reply gives an empty document, for which TryGetCompleteResult returns ret
            // with error code Ok, empty text and severity 0.
            var xmlDocResult = GetResultXmlDocument(resultString);
            var action = xmlDocResult.TryGetCompleteResult(ret);
            if (ret == ApiErrorCode.ALME_OK)
            {
                // Found keys are added only on success. Existing entries in LicenseKeyDescriptions
                // are kept, so repeated searches with the same parameters object accumulate keys.
                AddLicenseKeysToSearchParameters(searchParameters, xmlDocResult);
            }

            return action;
        }

        private void AddSearchParametersToFilter(AlmSearchParameters searchParameters, XmlDocument xmlDoc, XmlElement filterElement)
        {
            // A parameter whose value is null, empty, or neither a string nor an enum produces no
            // clause. The state key is skipped even when it has a value.
            foreach (var searchParameter in searchParameters.OptionalParameters)
            {
                var searchParameterValue = GetSearchParameterValue(searchParameter.Value);

                if (!string.IsNullOrEmpty(searchParameterValue))
                {
                    if (!searchParameter.Key.Equals(SearchParameterNames.state))
                    {
                        var clauseElement = CreateClauseElement(xmlDoc, searchParameter.Key.ToString(), searchParameterValue);
                        filterElement.AppendChild(clauseElement);
                    }
                }
            }
        }

        /// <summary>
        /// This overload is intended for the case where we search without any text patterns but with a specific license key.
        /// This happens when masterLicenseKey information is requested for a single key.
        /// </summary>
        private void AddSearchParametersToFilterForSingleMlk(AlmSearchParameters searchParameters, XmlDocument xmlDoc, XmlElement filterElement)
        {
            // Unlike AddSearchParametersToFilter, this writes a clause for every parameter,
            // including state and values that convert to null.
            foreach (var searchParameter in searchParameters.OptionalParameters)
            {
                var searchParameterValue = GetSearchParameterValue(searchParameter.Value);
                var clauseElement = CreateClauseElement(xmlDoc, searchParameter.Key.ToString(), searchParameterValue);
                filterElement.AppendChild(clauseElement);
            }
        }

        private void AddSearchParametersToGroup(AlmSearchParameters searchParameters, XmlDocument xmlDoc, XmlElement groupElement)
        {
            // Only the first optional parameter is used. Each string in its list becomes one
            // clause under group, named after the parameter, e.g. licensekey="K1" and
            // licensekey="K2".
            var kdp = searchParameters.OptionalParameters.FirstOrDefault();
            var value = kdp.Value as IList<string>;
            if (value != null && value.Count >= 1)
            {
                foreach (var element in value)
                {
                    var clauseElement = CreateClauseElement(xmlDoc, kdp.Key.ToString(), element);
                    groupElement.AppendChild(clauseElement);
                }
            }
        }

        /// <summary>
        /// Produces one clause element with a single attribute, e.g. clause product="X".
        /// </summary>
        private XmlElement CreateClauseElement(XmlDocument xmlDoc, string attributeName, string attributeValue)
        {
            var clauseElement = xmlDoc.CreateElement("clause");
            clauseElement.SetAttribute(attributeName, attributeValue);
            return clauseElement;
        }

        /// <summary>
        /// Non-empty strings pass through unchanged, and enums become uppercase hex without prefix,
        /// e.g. KeySearchState.All gives "FF". Null, an empty string and any other type, such as
        /// int or a list, give null.
        /// </summary>
        private string GetSearchParameterValue(object value)
        {
            if (value is string stringValue && !string.IsNullOrEmpty(stringValue))
            {
                return stringValue;
            }

            if (value is Enum enumValue)
            {
                return ConvertEnumToHexadecimal(enumValue);
            }

            return null;
        }

        private void AddLicenseKeysToSearchParameters(AlmSearchParameters searchParameters, XmlDocument resultString)
        {
            foreach (var licenseKey in GetLicenseKeysFromSearchResult(resultString))
            {
                searchParameters.LicenseKeyDescriptions.Add(licenseKey);
            }
        }

        /// <summary>
        /// Convert.ToInt64 reads the enum's numeric value, so combined flags are formatted as one
        /// number. SearchType.Single | SearchType.Enterprise (5) gives "5", and FixedSite (32768)
        /// gives "8000".
        /// </summary>
        private string ConvertEnumToHexadecimal(Enum enumValue)
        {
            return Convert.ToInt64(enumValue).ToString("X");
        }

        /// <summary>
        /// Collects keys from each source under the root search_result element. A missing root, or
        /// a source without a non-empty count attribute, contributes nothing. The count attribute,
        /// not the number of licensekey children, sets how many children are read in document
        /// order, and a non-numeric count throws FormatException.
        /// </summary>
        private static IList<KeyDescription> GetLicenseKeysFromSearchResult(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
            {
                return new List<KeyDescription>();
            }

            // On an XmlDocument this path matches only a root element named search_result.
            var searchResults = xmlDoc.SelectSingleNode("search_result");

            if (searchResults == null)
            {
                return new List<KeyDescription>();
            }

            var licenseKeys = new List<KeyDescription>();
            using (var sources = searchResults.SelectNodes("source"))
            {
                if (sources == null)
                {
                    return licenseKeys;
                }

                for (var i = 0; i < sources.Count; i++)
                {
                    var source = sources[i];
                    if (source.Attributes == null)
                    {
                        continue;
                    }

                    if (source.Attributes != null && source.Attributes["count"] == null)
                    {
                        continue;
                    }

                    var temp = source.Attributes["count"].Value;

                    if (string.IsNullOrEmpty(temp))
                    {
                        continue;
                    }

                    var countOfElements = Convert.ToInt32(temp);
                    using (var licenseKeyNodes = source.SelectNodes("licensekey"))
                    {
                        for (var j = 0; j < countOfElements; j++)
                        {
                            if (licenseKeyNodes != null)
                            {
                                var licensekey = licenseKeyNodes[j];
                                licenseKeys.Add(licensekey.ToKeyDescription());
                            }
                        }
                    }
                }
            }

            return licenseKeys;
        }

        private ApiErrorCode ExecuteAlmApi(XmlDocument xmlDoc, ref string resultString)
        {
            return m_AlmApiLoader.AlmExec(m_SessionId, xmlDoc.OuterXml, ref resultString);
        }

        /// <summary>
        /// An empty document has no result node, so this yields ALME_OK with error code Ok, empty
        /// text and severity 0.
        /// </summary>
        private AlmResult GetDefaultAlmResult()
        {
            var xmlDoc = GetResultXmlDocument(string.Empty);
            var resultString = xmlDoc.OuterXml;
            var action = xmlDoc.TryGetCompleteResult(ApiErrorCode.ALME_OK);
            return action;
        }

        /// <summary>
        /// AlmSessionInit writes the new id into the readonly field by reference, which the
        /// language permits only inside the constructor. AlmCrypto.Init then runs once for each
        /// session created.
        /// </summary>
        public AlmSession(AlmAPILoader loader, Action<AlmSession> sessionGetDestroyedCallback)
        {
            m_AlmApiLoader = loader;
            m_SessionGetDestroyedCallback = sessionGetDestroyedCallback;
            m_AlmApiLoader.AlmSessionInit(ref m_SessionId);
            AlmCrypto.Init();
        }

        /// <summary>
        /// Releases the API session first, then calls the owner's callback. For AlmWrapper, that
        /// callback removes this session so the wrapper's Dispose can reach global cleanup.
        /// </summary>
        public void Dispose()
        {
            m_AlmApiLoader.AlmSessionCleanup(m_SessionId);
            m_SessionGetDestroyedCallback(this);
        }

        public bool Equals(AlmSession other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return this.m_SessionId == other.m_SessionId;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var ala = obj is AlmSession ? (AlmSession)obj : null;
            if (ala == null)
            {
                return false;
            }

            return Equals((AlmSession)obj);
        }

        /// <summary>
        /// In the default unchecked context, ids above int.MaxValue wrap, e.g. 4294967295 gives -1.
        /// Equal ids still give equal hashes, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)this.m_SessionId;
        }

        /// <summary>
        /// Null or empty text yields an empty document rather than an exception. Any other text
        /// must be well-formed XML or LoadXml throws XmlException.
        /// </summary>
        private static XmlDocument GetResultXmlDocument(string resultString)
        {
            var xmlDoc = new XmlDocument();
            if (!string.IsNullOrEmpty(resultString))
            {
                xmlDoc.LoadXml(resultString);
                return xmlDoc;
            }

            return xmlDoc;
        }

        /// <summary>
        /// Sends an unencrypted free request with the same LANGUAGE_ID, MODUL_ID and VERSION
        /// attributes as a grant, plus each non-empty optional string as an attribute named after
        /// its key. free_result/result is mapped into the AlmResult. Unlike GrantLicense, a failed
        /// call with no reply still goes through parsing and yields the API code with error code
        /// Ok.
        /// </summary>
        public AlmResult FreeLicense(AlmFreeParameters parameters)
        {
            if (parameters.IsInvalid)
            {
                throw new ArgumentException("some parameters or all parameters are null", "parameters");
            }

            var freeXmlDocument = new XmlDocument();
            freeXmlDocument.CreateXmlDeclaration("1.0", "UTF-16LE", null);
            var freeElement = freeXmlDocument.CreateElement("free", string.Empty);
            freeElement.SetAttribute("LANGUAGE_ID", parameters.CultureInfo.LCID.ToString());
            freeElement.SetAttribute("MODUL_ID", parameters.ModulId);
            freeElement.SetAttribute("VERSION", parameters.Version);
            foreach (var element in parameters.OptionalParameters)
            {
                if (!string.IsNullOrEmpty(element.Value))
                {
                    freeElement.SetAttribute(element.Key.ToString(), element.Value);
                }
            }
            freeXmlDocument.AppendChild(freeElement);

            string resultString = null;
            var ret = this.m_AlmApiLoader.AlmExec(this.m_SessionId, freeXmlDocument.OuterXml, ref resultString);
            var xmlDoc = GetResultXmlDocument(resultString);
            return xmlDoc.TryGetCompleteResult(ret);
        }
    }
}
