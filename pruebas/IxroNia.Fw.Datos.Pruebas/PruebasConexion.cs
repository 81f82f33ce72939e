/*
 * Checks how db connects: settings read from App.config, login with explicit credentials against a
 * given connection string, and activation of an application role. Dispose undoes each test's
 * changes so the next test again connects as prueba.
 */
using System;
using System.Data.SqlClient;
using Xunit;

namespace IxroNia.Fw.Datos.Pruebas
{
    [Collection("ServidorSql")]
    public class PruebasConexion : IDisposable
    {
        const string Servidor = "Data Source=127.0.0.1,14331;Initial Catalog=Pruebas;";

        public void Dispose()
        {
            // Vuelve a la cadena del App.config, sin rol de aplicación.
            db.CadenaDeConexion = null;
            // Drops pooled connections opened under this test's credentials or role, so the next
            // test opens fresh ones.
            SqlConnection.ClearAllPools();
            db.AutenticarUsuario(null, null, "", "", null, false);
        }

        [Fact]
        public void ConexionDesdeAppConfig()
        {
            Assert.Equal(new[] { "127.0.0.1,14331", "Pruebas", "prueba" }, new[] { db.Servidor, db.BaseDeDatos, db.Usuario });
            Assert.Equal("prueba", db.Dispara_Consulta("SELECT USER_NAME() AS Usuario").Rows[0]["Usuario"]);
        }

        [Fact]
        public void AutenticarUsuarioConectaORechaza()
        {
            db.CadenaDeConexion = Servidor;
            db.AutenticarUsuario("prueba", "Prueba.123");
            Assert.Equal(1L, db.Dispara_Consulta("SELECT 1 AS Uno").Rows[0]["Uno"]);
            Assert.Throws<UsuarioInvalidoException>(() => db.AutenticarUsuario("prueba", "otra"));
            // Port 1 has no listener, and Connect Timeout=3 keeps the failure short; an
            // unreachable server must give CapaDatosException, not UsuarioInvalidoException.
            db.CadenaDeConexion = "Data Source=127.0.0.1,1;Initial Catalog=Pruebas;Connect Timeout=3;";
            Assert.Throws<CapaDatosException>(() => db.AutenticarUsuario("prueba", "Prueba.123"));
        }

        [Fact]
        public void RolDeAplicacion()
        {
            db.CadenaDeConexion = Servidor;
            db.AutenticarUsuario("prueba", "Prueba.123", "RolPruebas", "Rol.123", "usuarioAplicacion", false);
            // db.Usuario reports the application user passed in, while the server sees the role.
            Assert.Equal("usuarioAplicacion", db.Usuario);
            Assert.Equal("RolPruebas", db.Dispara_Consulta("SELECT USER_NAME() AS Usuario").Rows[0]["Usuario"]);
            // A new thread gets its own connection, which must carry the role as well.
            PruebasConsultas.EnOtroHilo(() => Assert.Equal("RolPruebas", db.Dispara_Consulta("SELECT USER_NAME() AS Usuario").Rows[0]["Usuario"]));
            Assert.Throws<CapaDatosException>(() => db.AutenticarUsuario("prueba", "Prueba.123", "RolPruebas", "otra", "usuarioAplicacion", false));
        }
    }
}
