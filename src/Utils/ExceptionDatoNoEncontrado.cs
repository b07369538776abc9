using System;

namespace Utils
{
    /// <summary>The record asked for does not exist.</summary>
    public class ExceptionDatoNoEncontrado : Exception
    {
        public ExceptionDatoNoEncontrado(string pMensaje) : base(pMensaje)
        {
        }
    }
}
