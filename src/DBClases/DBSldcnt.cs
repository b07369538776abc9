using DALDataObject;

namespace DBClases
{
    /// <summary>The monthly totals of sldcnt: debits and credits in MN, ME and TR and the date of the last movement.</summary>
    public class DBSldcnt : DBRegistro
    {
        public CDoubleField DebitosMN { get; set; }
        public CDoubleField DebitosME { get; set; }
        public CDoubleField DebitosTR { get; set; }
        public CDoubleField CreditosMN { get; set; }
        public CDoubleField CreditosME { get; set; }
        public CDoubleField CreditosTR { get; set; }
        public CDateTimeField FUltMov { get; set; }
    }
}
