using System;

namespace Utils
{
    /// <summary>The caller's user may not see the record asked for.</summary>
    public class PermisoException : Exception
    {
        public PermisoException(string pMensaje) : base(pMensaje)
        {
        }
    }
}
