/*
 * Two public exception types: db throws ExcepcionUsuario for SqlException number 50000, keeping
 * the original as inner exception.
 */
using System;

namespace IxroNia.Fw.Datos
{
    public class ExcepcionUsuario : Exception
    {
        public ExcepcionUsuario(string message, Exception inner)
            :base(message,inner)
        {}
    }

    public class CustomException : Exception
    {
        /// <summary>
        /// CustomException stores its code and text in its own properties; nothing is passed to the
        /// base constructor.
        /// </summary>
        public int CodigoError { set; get; }
        public string MensajeError { set; get; }
        public CustomException(int codigoError, string mensajeError)
        {
            CodigoError = codigoError;
            MensajeError = mensajeError;
        }

    }
}
