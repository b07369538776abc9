/*
 * Base for the table classes, holding the query text, connection string and table alias that
 * derived classes set.
 */
namespace DotNet
{
    public class TablasDotNet
    {
        protected string _query;
        protected string _connectionString;
        protected string _AliasTabla;

        public TablasDotNet()
        {
        }

        public TablasDotNet(string p_connectionString)
        {
            this._connectionString = p_connectionString;
        }
    }
}
