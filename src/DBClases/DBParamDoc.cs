/*
 * Holds one paramdoc row as typed fields that DBRegistro's constructor creates by reflection, one
 * per public property, each named as its property in lower case. Cargar fills them by matching
 * those names to the columns of a reader's current row or a DataRow; a column with no matching
 * property is skipped.
 */
using DALDataObject;

namespace DBClases
{
    /// <summary>The parameters of one document type (paramdoc).</summary>
    public class DBParamDoc : DBRegistro
    {
        /// <summary>
        /// These four are loaded as integers through CIntField, while MultLineas and every property
        /// after it is read as text.
        /// </summary>
        public CIntField IVAIncl { get; set; }
        public CIntField ImpAdicIncl { get; set; }
        public CIntField RelIVAImpAdic { get; set; }
        public CIntField Redondeo { get; set; }
        public CStringField MultLineas { get; set; }
        public CStringField FinFac1 { get; set; }
        public CStringField FinFac2 { get; set; }
        public CStringField FinFac3 { get; set; }
        public CStringField FinFac4 { get; set; }
        public CStringField FinFac5 { get; set; }
        public CStringField FinFac6 { get; set; }
        public CStringField FinFac7 { get; set; }
        public CStringField FinFac8 { get; set; }
        public CStringField DatosAux1 { get; set; }
        public CStringField DatosAux2 { get; set; }
        public CStringField DatosAux3 { get; set; }
        public CStringField DatosAux4 { get; set; }
        public CStringField DatosAux5 { get; set; }
        public CStringField DatosAux6 { get; set; }
        public CStringField DatosAux7 { get; set; }
        public CStringField DatosAux8 { get; set; }
        public CStringField DatosAux9 { get; set; }
        public CStringField DatosAux10 { get; set; }
        /// <summary>
        /// Column lookup lowers both names, so Litdataux1 reads column litdataux1 whatever casing
        /// the query returns; renaming any property here changes the column it reads.
        /// </summary>
        public CStringField Litdataux1 { get; set; }
        public CStringField Litdataux2 { get; set; }
        public CStringField Litdataux3 { get; set; }
        public CStringField Litdataux4 { get; set; }
        public CStringField Litdataux5 { get; set; }
        public CStringField Litdataux6 { get; set; }
        public CStringField Litdataux7 { get; set; }
        public CStringField Litdataux8 { get; set; }
        public CStringField Litdataux9 { get; set; }
        public CStringField Litdataux10 { get; set; }
        public CStringField TipoDoc { get; set; }
        public CStringField DescPD { get; set; }
    }
}
