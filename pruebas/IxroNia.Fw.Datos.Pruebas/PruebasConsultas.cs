/*
 * Exercises db's queries, commands, output parameters and transactions against the Cuenta data
 * from ServidorDePruebas, and checks that server errors arrive as the library's exception types.
 * The database is shared and never reset, so each test writes rows under its own Nombre and counts
 * only those; no test changes Ana or Beto.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Xunit;

namespace IxroNia.Fw.Datos.Pruebas
{
    [Collection("ServidorSql")]
    public class PruebasConsultas
    {
        static ColeccionParametros Alta(string nombre, object saldo)
        {
            return new ColeccionParametros { { "Codigo", "X" }, { "Nombre", nombre }, { "Saldo", saldo } };
        }

        static long Cantidad(string nombre)
        {
            // The cast expects COUNT(*) back as a 64-bit value; callers pass only literal names.
            return (long)db.Dispara_Consulta("SELECT COUNT(*) AS Cantidad FROM Cuenta WHERE Nombre = '" + nombre + "'").Rows[0]["Cantidad"];
        }

        /// <summary>
        /// Ejecuta la acción en un hilo nuevo, con su propia conexión, y relanza lo que ésta lance.
        /// </summary>
        internal static void EnOtroHilo(Action accion)
        {
            Exception error = null;
            // The exception is caught inside the thread, where escaping would end the process
            // instead of failing the test; Join ensures error is set before it is checked.
            Thread hilo = new Thread(() => { try { accion(); } catch (Exception ex) { error = ex; } });
            hilo.Start();
            hilo.Join();
            if (error != null) throw error;
        }

        [Fact]
        public void Dispara_ConsultaRetornaFilasYConsultaVaciaLoDice()
        {
            DataTable cuentas = db.Dispara_Consulta("SELECT Nombre FROM Cuenta WHERE Id <= 2 ORDER BY Id");
            Assert.Equal(new object[] { "Ana", "Beto" }, new object[] { cuentas.Rows[0]["Nombre"], cuentas.Rows[1]["Nombre"] });
            Assert.False(db.Consulta_Vacia(cuentas));
            Assert.True(db.Consulta_Vacia(db.Dispara_Consulta("SELECT Nombre FROM Cuenta WHERE 1 = 0")));
            DataTable resultado = null;
            Assert.False(db.Dispara_Consulta("SELECT * FROM NoExiste", ref resultado));
        }

        [Fact]
        public void EjecutaConsultaPasaLosParametrosDeCadaForma()
        {
            // Lower-casing the code stored in upper case must still find Ana.
            DataSet porGuid = db.EjecutaConsulta("CuentaPorCodigo", new ColeccionParametros("Codigo", ServidorDePruebas.CodigoAna.ToLowerInvariant()));
            Assert.Equal("Ana", ((DataRow)Assert.Single(porGuid.Tables[0].Rows))["Nombre"]);
            DataSet porLista = db.EjecutaConsulta("CuentaPorNombre", new List<ParametroSP> { new ParametroSP { Nombre = "@P_Nombre", Valor = "Beto" } });
            Assert.Equal(20.0, ((DataRow)Assert.Single(porLista.Tables[0].Rows))["Saldo"]);
            DataSet porDiccionario = db.EjecutaConsulta("CuentaPorNombre", new Dictionary<string, string> { { "Nombre", "Ana" } });
            Assert.Equal(10.0, ((DataRow)Assert.Single(porDiccionario.Tables[0].Rows))["Saldo"]);
            ColeccionParametros simples = ColeccionParametros.ParametrosSimples("Nombre", "Beto");
            // This result is dropped; the query below checks that the call did not change the
            // first collection, which must still give Beto's 20.0.
            ColeccionParametros.ParametrosSimples("Nombre", "Ana");
            Assert.Equal(20.0, db.EjecutaConsulta("CuentaPorNombre", simples).Tables[0].Rows[0]["Saldo"]);
        }

        [Fact]
        public void EjecutaComandoRetornaLasFilasAfectadas()
        {
            db.EjecutaConsulta("INSERT INTO Cuenta (Nombre, Saldo) VALUES ('Comando', 1), ('Comando', 2)", CommandType.Text);
            // Both 'Comando' rows inserted above match @P_Viejo, so two rows are affected.
            Assert.Equal(2, db.EjecutaComando("Renombrar", new ColeccionParametros("Viejo", "Comando", "Nuevo", "Renombrada")));
        }

        [Fact]
        public void EjecutaConsultaDevuelveElParametroDeSalida()
        {
            // Output parameter with no value; after the call salida["Id"] holds the new row's Id.
            ColeccionParametros salida = new ColeccionParametros("Id", null);
            db.EjecutaConsulta("AltaCuenta", Alta("Salida", 5.5), salida);
            Assert.Equal("Salida", db.Dispara_Consulta("SELECT Nombre FROM Cuenta WHERE Id = " + salida["Id"]).Rows[0]["Nombre"]);
        }

        [Fact]
        public void TransaccionesConfirmanOCancelan()
        {
            using (Transaccion transaccion = new Transaccion())
            {
                db.EjecutaComando("AltaCuenta", Alta("Cancelada", 1));
                // A second transaction on the same thread is refused, yet another thread opens and
                // commits its own, so transactions are tracked per thread.
                Assert.Throws<CapaDatosException>(() => new Transaccion());
                EnOtroHilo(() => new Transaccion().ConfirmarTransaccion());
                transaccion.CancelarTransaccion();
            }
            using (TransaccionNegocio transaccion = new TransaccionNegocio())
            {
                db.EjecutaComando("AltaCuenta", Alta("Descartada", 1));
            }
            using (TransaccionNegocio transaccion = new TransaccionNegocio())
            {
                db.EjecutaComando("AltaCuenta", Alta("Confirmada", 1));
                transaccion.ConfirmarTransaccion();
            }
            Assert.Equal(new long[] { 0, 0, 1 }, new[] { Cantidad("Cancelada"), Cantidad("Descartada"), Cantidad("Confirmada") });
        }

        [Fact]
        public void ErroresDelServidorSeTraducen()
        {
            // An empty Saldo must give ParametroNoDefinidoException; the server raises error 201
            // when a statement uses a parameter it was not sent.
            Assert.Throws<ParametroNoDefinidoException>(() => db.EjecutaComando("AltaCuenta", Alta("SinSaldo", "")));
            // -5 breaks CK_Cuenta_Saldo; the server's error 547 names it in quotes, and the
            // exception must expose that name.
            Assert.Equal("CK_Cuenta_Saldo", Assert.Throws<RestriccionException>(() => db.EjecutaComando("AltaCuenta", Alta("Negativa", -5))).NombreRestriccion);
            // The trigger's RAISE text comes back as error 50000 and must become the exception
            // message.
            Assert.Equal("Nombre no permitido", Assert.Throws<ExcepcionUsuario>(() => db.EjecutaComando("AltaCuenta", Alta("prohibido", 1))).Message);
            Assert.Throws<CapaDatosException>(() => db.EjecutaComando("NoExiste"));
        }
    }
}
