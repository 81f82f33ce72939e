using System.Collections.Generic;
using System.Data;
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
            return (long)db.Dispara_Consulta("SELECT COUNT(*) AS Cantidad FROM Cuenta WHERE Nombre = '" + nombre + "'").Rows[0]["Cantidad"];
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
            DataSet porGuid = db.EjecutaConsulta("CuentaPorCodigo", new ColeccionParametros("Codigo", ServidorDePruebas.CodigoAna.ToLowerInvariant()));
            Assert.Equal("Ana", ((DataRow)Assert.Single(porGuid.Tables[0].Rows))["Nombre"]);
            DataSet porLista = db.EjecutaConsulta("CuentaPorNombre", new List<ParametroSP> { new ParametroSP { Nombre = "@P_Nombre", Valor = "Beto" } });
            Assert.Equal(20.0, ((DataRow)Assert.Single(porLista.Tables[0].Rows))["Saldo"]);
            DataSet porDiccionario = db.EjecutaConsulta("CuentaPorNombre", new Dictionary<string, string> { { "Nombre", "Ana" } });
            Assert.Equal(10.0, ((DataRow)Assert.Single(porDiccionario.Tables[0].Rows))["Saldo"]);
        }

        [Fact]
        public void EjecutaComandoRetornaLasFilasAfectadas()
        {
            db.EjecutaConsulta("INSERT INTO Cuenta (Nombre, Saldo) VALUES ('Comando', 1), ('Comando', 2)", CommandType.Text);
            Assert.Equal(2, db.EjecutaComando("Renombrar", new ColeccionParametros("Viejo", "Comando", "Nuevo", "Renombrada")));
        }

        [Fact]
        public void EjecutaConsultaDevuelveElParametroDeSalida()
        {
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
                Assert.Throws<CapaDatosException>(() => new Transaccion());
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
            Assert.Throws<ParametroNoDefinidoException>(() => db.EjecutaComando("AltaCuenta", Alta("SinSaldo", "")));
            Assert.Equal("CK_Cuenta_Saldo", Assert.Throws<RestriccionException>(() => db.EjecutaComando("AltaCuenta", Alta("Negativa", -5))).NombreRestriccion);
            Assert.Equal("Nombre no permitido", Assert.Throws<ExcepcionUsuario>(() => db.EjecutaComando("AltaCuenta", Alta("prohibido", 1))).Message);
            Assert.Throws<CapaDatosException>(() => db.EjecutaComando("NoExiste"));
        }
    }
}
