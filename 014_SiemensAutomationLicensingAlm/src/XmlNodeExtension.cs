/*
 * Turns parsed ALM reply XML into wrapper objects. ToKeyDescription maps a key element's
 * descendants onto a KeyDescription, and TryGetCompleteResult finds the result element of a grant,
 * free or search reply and builds an AlmResult from its attributes. Both use XPath relative to the
 * node they are given and fall back to empty strings and zeros when elements are absent.
 */
using System;
using System.Xml;

namespace Siemens.Automation.Licensing.Alm
{
    internal static class XmlNodeExtension
    {
        /// <summary>
        /// Each path uses .// so the first matching descendant at any depth is taken. A missing
        /// element yields an empty string or 0.
        /// </summary>
        internal static KeyDescription ToKeyDescription(this XmlNode keyNode)
        {
            if (keyNode == null)
            {
                throw new ArgumentNullException(nameof(keyNode));
            }

            return new KeyDescription
            {
                ResultCode = TryGetInnerInt(keyNode, ".//value"),
                Source = TryGetInnerString(keyNode, ".//pcname"),
                Licensor = TryGetInnerString(keyNode, ".//licensername"),
                DisplayName = TryGetInnerString(keyNode, ".//displayname"),
                ProductFamily = TryGetInnerString(keyNode, ".//productfamily"),
                ProductVersion = TryGetInnerString(keyNode, ".//productversion"),
                Name = TryGetInnerString(keyNode, ".//name"),
                Type = TryGetInnerInt(keyNode, ".//type"),
                Count = TryGetInnerInt(keyNode, ".//count"),
                SerialId = TryGetInnerString(keyNode, ".//serialid"),
                UserName = TryGetInnerString(keyNode, ".//user"),
                UserPC = TryGetInnerString(keyNode, ".//userpc"),
                StateLogical = TryGetInnerInt(keyNode, ".//statelog"),
                StatePhysical = TryGetInnerInt(keyNode, ".//statephy"),
                Validity = TryGetInnerInt(keyNode, ".//validity"),
                ValidityAct = TryGetInnerInt(keyNode, ".//validityact"),
                TimeStep = TryGetInnerInt(keyNode, ".//timestep"),
                TimeUnit = TryGetInnerInt(keyNode, ".//timeunit"),
                MLFB = TryGetInnerString(keyNode, ".//mlfb"),
                Path = TryGetInnerString(keyNode, ".//path"),
                PluginType = TryGetInnerString(keyNode, ".//plugintype")
            };
        }

        private static string TryGetInnerString(XmlNode node, string xpath)
        {
            return node.SelectSingleNode(xpath)?.InnerText ?? string.Empty;
        }

        /// <summary>
        /// A missing node gives 0 and non-numeric text throws FormatException. A number outside the
        /// Int32 range throws OverflowException, except on the value path.
        /// </summary>
        private static int TryGetInnerInt(XmlNode node, string xpath)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }
            if (xpath == null)
            {
                throw new ArgumentNullException(nameof(xpath));
            }

            var tempNode = node.SelectSingleNode(xpath);
            int resultInt;

            // The result node for executions errors return random int values, which are not supported with Convert.ToInt32
            // The random int values may exceed the range of type int so further error handling will be used.
            // used an extra string contains to prevent side effect for other errors
            if (xpath.Contains("value"))
            {
                try
                {
                    resultInt = tempNode != null ? Convert.ToInt32(tempNode.InnerText) : 0;
                }
                catch (OverflowException)
                {
                    resultInt = 1;
                }
            }
            else
            {
                return tempNode == null ? 0 : Convert.ToInt32(tempNode.InnerText);
            }

            return resultInt;
        }

        /// <summary>
        /// Called on the reply document, so grant_result, free_result or search_result must be the
        /// root element. With no match, the AlmResult carries only ret, with error code Ok, empty
        /// text and severity 0.
        /// </summary>
        internal static AlmResult TryGetCompleteResult(this XmlNode node, ApiErrorCode ret)
        {
            if (node == null)
            {
                throw new ArgumentNullException(nameof(node));
            }

            XmlNode resultNode = null;

            // only one of these three will exist and it will be found by any call
            resultNode = node.SelectSingleNode("grant_result/result") ?? resultNode;
            resultNode = node.SelectSingleNode("free_result/result") ?? resultNode;
            // Later lookups win, so the search result would take precedence. search_result//result
            // matches at any depth, while the other two need result as a direct child.
            resultNode = node.SelectSingleNode("search_result//result") ?? resultNode;

            return ExtractResultInfo(resultNode, ret);
        }

        /// <summary>
        /// A found result node must carry ERRORCODE, TEXT and SEVERITYCODE attributes. A missing
        /// one makes Value throw NullReferenceException, and non-numeric codes throw
        /// FormatException.
        /// </summary>
        private static AlmResult ExtractResultInfo(XmlNode resultNode, ApiErrorCode apiErrorCode)
        {
            return new AlmResult(
                apiErrorCode,
                resultNode != null ? int.Parse(resultNode.Attributes["ERRORCODE"].Value) : 0,
                resultNode != null ? resultNode.Attributes["TEXT"].Value : string.Empty,
                resultNode != null ? Convert.ToInt32(resultNode.Attributes["SEVERITYCODE"].Value) : 0);
        }
    }
}
