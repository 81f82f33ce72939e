/*
 * Base exception for the data layer; db wraps in it any SqlException whose number it does not map
 * to a narrower type, keeping the original as inner exception.
 */
using System;

namespace IxroNia.Fw.Datos
{
    class CapaDatosException : Exception
    {
        public CapaDatosException()
        {}

        public CapaDatosException(string message)
        : base(message) { }

        public CapaDatosException(string message, Exception inner)
        : base(message, inner) { }

        protected CapaDatosException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }
}
