/*
 * Thrown by db for SqlException number 547 when a double-quoted name starting with CK_ can be
 * captured from the message. The message and inner exception pass to the base type, and the
 * captured name is kept for callers.
 */
using System;

namespace IxroNia.Fw.Datos
{
    class RestriccionException : CapaDatosException
    {

        public RestriccionException(string message, string restriccion)
            : base(message)
        {
            nombreRestriccion = restriccion;
        }

        public RestriccionException(string message, Exception inner, string restriccion)
            : base(message, inner)
        {
            nombreRestriccion = restriccion;
        }

        private string nombreRestriccion;

        protected RestriccionException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        /// <summary>
        /// Read-only, set once by a constructor; for a message holding the quoted name
        /// "CK_Tabla_Columna", db passes CK_Tabla_Columna here.
        /// </summary>
        public string NombreRestriccion
        {
            get { return nombreRestriccion; }
        }
    }
}
