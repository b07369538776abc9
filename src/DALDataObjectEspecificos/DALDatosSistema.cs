using ConnectionUtils;

namespace DALDataObjectEspecificos
{
    /// <summary>The process cache of parameter rows (BufferPSIG), as the system classes see it.</summary>
    public class DALDatosSistema
    {
        /// <summary>Forgets the rows kept for the company pOrigen.</summary>
        public void BorrarBuffer(string pOrigen, bool pEsLocal)
        {
            BufferPSIG.Instance(pEsLocal).BorrarBuffer(pOrigen);
        }

        public long GetBufferSize(bool pEsLocal)
        {
            return BufferPSIG.Instance(pEsLocal).GetBufferSize();
        }
    }
}
