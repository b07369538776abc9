using System;

namespace UtilQuery
{
    /// <summary>
    /// A column condition: the column's name, the text written into the SQL and its type
    /// (a string type is quoted as a literal, any other type is written as it is).
    /// </summary>
    public class ParamValue
    {
        public string Name { get; set; }
        public string StrValue { get; set; }
        public Type Tipo { get; set; }
        public object Value { get; set; }
    }
}
