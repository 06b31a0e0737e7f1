using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Siemens.Automation.Multiuser.Powertools.Commands.Beautifier
{
    /// <summary>
    /// Turns an object into one flat row of keys and string values via its JSON form.
    /// </summary>
    internal class Serializer
    {
        internal Dictionary<string, string> FromDataAsValueKeyFormat(object data)
        {
            // Serializes the data and flattens it into rows of key and value
            var projectAsJson = JObject.Parse(JsonConvert.SerializeObject(data,
                Formatting.Indented));
            var jsonRows = new Dictionary<string, string>();
            // For example, {"Address":{"WorkspaceId":3},"Name":"a"} gives Address.WorkspaceId = 3
            // and Name = a.
            GenerateDictionary(projectAsJson, jsonRows, "");
            // Each CustomData row is replaced by the entries held in its value.
            return ProcessCustomData(jsonRows);
        }

        /// <summary>
        /// Resolves the Json CustomData row
        /// For each row of json check if the row is CustomData.
        /// If the row is CustomData, resolve the json and add the rows of customdata into original dic
        /// </summary>
        /// <param name="jSonRows"> original Dic of json</param>
        /// <returns>The 'merge' Dictionary with customdata and original </returns>
        private Dictionary<string, string> ProcessCustomData(Dictionary<string, string> jSonRows)
        {
            var dic = new Dictionary<string, string>();
            // Only a top-level CustomData key matches; a nested one arrives as a dotted path and
            // is kept unchanged.
            foreach (var row in jSonRows)
                if (!row.Key.Equals("CustomData"))
                    dic.Add(row.Key, row.Value);
                else
                {
                    var customDicObject = JsonConvert.DeserializeObject<Dictionary<string, string>>(row.Value);
                    // A CustomData value that deserializes to null adds no rows.
                    if (customDicObject == null) continue;
                    foreach (var custRow in customDicObject)
                        dic.Add(custRow.Key, custRow.Value);
                }
            return dic;
        }

        private void GenerateDictionary(JObject workspaceObject, Dictionary<string, string> dict, string parent)
        {
            foreach (var pair in workspaceObject)
            {
                var name = parent + pair.Key;
                var o = pair.Value as dynamic;

                // Objects recurse with a dotted prefix; arrays and all other values are stored as
                // their ToString text.
                if (o.GetType() == typeof(JObject))
                    GenerateDictionary(o, dict, name + ".");  // recursive
                else if (dict.ContainsKey(name) == false)
                    dict.Add(name, o.ToString()); // value
            }
        }
    }
}
