/*
 * DBRegistro's constructor gives each of these thirty-one properties its own field, named as the
 * property, which is already lower case. Cargar then fills those fields by column name from a
 * reader row or a DataRow. The currency codes and rounding steps are tied only by their shared
 * number, and nothing here checks that a step has a currency beside it.
 */
using DALDataObject;

namespace DBClases
{
    /// <summary>The invoicing parameters (paramfac): up to fifteen currencies, each with the step its totals are rounded to.</summary>
    public class DBParamFac : DBRegistro
    {
        /// <summary>
        /// Example: a reader column named MONEDA1 lowers to moneda1 and fills this field, and
        /// redto1 fills the step beside it the same way.
        /// </summary>
        public CStringField moneda1 { get; set; }
        public CDoubleField redto1 { get; set; }
        public CStringField moneda2 { get; set; }
        public CDoubleField redto2 { get; set; }
        public CStringField moneda3 { get; set; }
        public CDoubleField redto3 { get; set; }
        public CStringField moneda4 { get; set; }
        public CDoubleField redto4 { get; set; }
        public CStringField moneda5 { get; set; }
        public CDoubleField redto5 { get; set; }
        public CStringField moneda6 { get; set; }
        public CDoubleField redto6 { get; set; }
        public CStringField moneda7 { get; set; }
        public CDoubleField redto7 { get; set; }
        public CStringField moneda8 { get; set; }
        public CDoubleField redto8 { get; set; }
        public CStringField moneda9 { get; set; }
        public CDoubleField redto9 { get; set; }
        public CStringField moneda10 { get; set; }
        public CDoubleField redto10 { get; set; }
        public CStringField moneda11 { get; set; }
        public CDoubleField redto11 { get; set; }
        public CStringField moneda12 { get; set; }
        public CDoubleField redto12 { get; set; }
        public CStringField moneda13 { get; set; }
        public CDoubleField redto13 { get; set; }
        public CStringField moneda14 { get; set; }
        public CDoubleField redto14 { get; set; }
        public CStringField moneda15 { get; set; }
        public CDoubleField redto15 { get; set; }
        /// <summary>
        /// litimpadic stands outside the numbered pairs and is loaded as text, like the currency
        /// codes.
        /// </summary>
        public CStringField litimpadic { get; set; }
    }
}
