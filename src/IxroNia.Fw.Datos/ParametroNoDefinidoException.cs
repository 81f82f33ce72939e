/*
 * Thrown by db when an SqlException has number 201. It derives from CapaDatosException, so
 * handlers of that base type catch it too, and it keeps the original error as inner exception.
 */
using System;

namespace IxroNia.Fw.Datos
{
    class ParametroNoDefinidoException : CapaDatosException
    {
        public ParametroNoDefinidoException()
        { }

        public ParametroNoDefinidoException(string message)
        : base(message) { }

        public ParametroNoDefinidoException(string message, Exception inner)
        : base(message, inner) { }

        protected ParametroNoDefinidoException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
