namespace DALDataObject
{
    /// <summary>
    /// The kind of database behind a company's ODBC connection.
    /// </summary>
    public enum TipoBD
    {
        jetDFS,
        jetSR2,
        AccessODBC,
        AccessOLEDB,
        Excel,
        IBM_Cloud,
        MySQL,
        NoSQL,
        ODBC,
        Oracle,
        PostgreSQL,
        SQLServer,
        SQLSERVER = SQLServer,
        Texto
    }
}
