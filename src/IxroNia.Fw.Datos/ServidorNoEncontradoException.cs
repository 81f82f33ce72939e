/*
 * Thrown by db for SqlException number -1, which can arise while ConexionActual opens a connection
 * as well as during a command. It derives from CapaDatosException and keeps the original as inner
 * exception.
 */
using System;

namespace IxroNia.Fw.Datos
{
    class ServidorNoEncontradoException : CapaDatosException
    {
        public ServidorNoEncontradoException()
        { }

        public ServidorNoEncontradoException(string message)
        : base(message) { }

        public ServidorNoEncontradoException(string message, Exception inner)
        : base(message, inner) { }

        protected ServidorNoEncontradoException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
