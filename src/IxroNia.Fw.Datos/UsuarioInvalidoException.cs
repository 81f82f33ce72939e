/*
 * Thrown by db for SqlException number 18456, including while ConexionActual opens a connection
 * after AutenticarUsuario. It derives from CapaDatosException and keeps the original error as
 * inner exception.
 */
using System;

namespace IxroNia.Fw.Datos
{
    class UsuarioInvalidoException : CapaDatosException
    {
        public UsuarioInvalidoException()
        { }

        public UsuarioInvalidoException(string message)
        : base(message) { }

        public UsuarioInvalidoException(string message, Exception inner)
        : base(message, inner) { }

        protected UsuarioInvalidoException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
