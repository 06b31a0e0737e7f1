namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    /// <summary>
    /// One named value of a Query; the name is given without the "@".
    /// </summary>
    internal class QueryParameter
    {
        public QueryParameter()
        {
        }

        public QueryParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
