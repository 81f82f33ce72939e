/*
 * Ties a SQL Server transaction to the current thread, so that every command db runs on that
 * thread joins it. A Transaccion starts the transaction on the thread's connection from
 * db.ConexionActual; db's execution methods read TransaccionActual and attach it to each command.
 * Only one transaction per thread may be open: confirming or cancelling clears the slot, and
 * disposing an unfinished one rolls it back. TransaccionNegocio wraps a Transaccion for callers
 * outside the assembly.
 */
using System;
using System.Data.SqlClient;

namespace IxroNia.Fw.Datos
{
    public class Transaccion : IDisposable
    {
        /// <summary>
        /// ThreadStatic gives each thread its own slot, matching db's one connection per thread; a
        /// transaction begun on one thread is null on any other.
        /// </summary>
        [ThreadStatic]
        static SqlTransaction transaccion;

        internal static SqlTransaction TransaccionActual
        {
            get { return Transaccion.transaccion; }
        }

        public Transaccion()
        {
            // Starting a second Transaccion on the same thread before the first is confirmed or
            // cancelled throws here.
            if (transaccion != null)
            {
                throw new CapaDatosException("No se pueden anidar transacciones");
            }
            // Opens the thread's connection first if it has none, so the transaction always lives
            // on the connection db will use.
            transaccion = db.ConexionActual().BeginTransaction();
        }

        public void ConfirmarTransaccion()
        {
            if (transaccion == null)
            {
                throw new CapaDatosException("Transacción no iniciada o ya finalizada. No se puede confirmar.");
            }
            transaccion.Commit();
            // Clearing the slot lets a later Transaccion start on this thread and makes a second
            // confirm or cancel throw.
            transaccion = null;
        }

        public void CancelarTransaccion()
        {
            if (transaccion == null)
            {
                throw new CapaDatosException("Transacción no iniciada o ya finalizada. No se puede cancelar.");
            }
            transaccion.Rollback();
            transaccion = null;
        }

        public void Dispose()
        {
            // Only an unfinished transaction is rolled back, so disposing after confirming leaves
            // the committed work in place.
            if (transaccion != null)
            {
                CancelarTransaccion();
            }
            transaccion = null;
        }
    }

    class TransaccionException : Exception
    {
        public TransaccionException(string message)
            : base(message)
        {}

        public TransaccionException(string message, Exception inner)
            : base(message, inner)
        {}
    }

    /// <summary>
    /// Public wrapper over one Transaccion; after confirming or cancelling, its field is null, so a
    /// repeated call throws TransaccionException.
    /// </summary>
    public class TransaccionNegocio : IDisposable
    {
        private Transaccion transaccionActual;

        public TransaccionNegocio()
        {
            transaccionActual = new Transaccion();
        }

        public void ConfirmarTransaccion()
        {
            if (transaccionActual == null)
            {
                throw new TransaccionException("Transacción no iniciada");
            }
            transaccionActual.ConfirmarTransaccion();
            transaccionActual = null;
        }

        public void CancelarTransaccion()
        {
            if (transaccionActual == null)
            {
                throw new TransaccionException("Transacción no iniciada");
            }
            transaccionActual.CancelarTransaccion();
            transaccionActual = null;
        }

        public void Dispose()
        {
            if (transaccionActual != null)
            {
                // Rolls back through Transaccion.Dispose when neither confirm nor cancel ran, e.g.
                // when an exception leaves a using block early.
                transaccionActual.Dispose();
            }
        }
    }
}
