/*
 * Starts the ServidorSql server once for the ServidorSql test collection, on port 14331 over a new
 * temporary folder with one login and one application role. It then builds the schema through db
 * itself: table Cuenta with a CHECK constraint and a trigger, two seeded rows, and four procedures
 * whose bodies read @P_ parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using IxroNia.Fw.Datos;
using ServidorSql;
using Xunit;

// db guarda conexiones y transacciones estáticas por hilo y un único usuario: las pruebas corren de a una.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxroNia.Fw.Datos.Pruebas
{
    /// <summary>
    /// Inicia el sustituto de SQL Server en el puerto del App.config, sobre una carpeta nueva, y crea el esquema con db.
    /// </summary>
    public class ServidorDePruebas
    {
        public const string CodigoAna = "3F2504E0-4F89-11D3-9A0C-0305E82C3301";

        public ServidorDePruebas()
        {
            // A GUID in the folder name gives each run its own SQLite files, so tables and
            // procedures from an earlier run never carry over.
            string carpeta = Path.Combine(Path.GetTempPath(), "IxroNia.Fw.Datos.Pruebas." + Guid.NewGuid());
            new Servidor(14331, carpeta, new Dictionary<string, string> { { "prueba", "Prueba.123" } },
                new Dictionary<string, string> { { "RolPruebas", "Rol.123" } }).Iniciar();
            // Sent as one text batch, which the server splits into statements; Ana and Beto get Id
            // 1 and 2, which later tests rely on.
            db.EjecutaConsulta(@"CREATE TABLE Cuenta (Id INTEGER PRIMARY KEY, Codigo TEXT, Nombre TEXT,
                    Saldo REAL CONSTRAINT CK_Cuenta_Saldo CHECK (Saldo >= 0));
                CREATE TRIGGER TR_Cuenta_Nombre BEFORE INSERT ON Cuenta WHEN NEW.Nombre = 'prohibido'
                    BEGIN SELECT RAISE(ABORT, 'Nombre no permitido'); END;
                INSERT INTO Cuenta (Codigo, Nombre, Saldo) VALUES ('" + CodigoAna + "', 'Ana', 10), ('B', 'Beto', 20);", CommandType.Text);
            // Each procedure goes in its own batch because the server takes everything after AS,
            // up to the end of the batch, as the body.
            db.EjecutaConsulta("CREATE PROCEDURE CuentaPorCodigo AS SELECT Nombre, Saldo FROM Cuenta WHERE Codigo = @P_Codigo;", CommandType.Text);
            db.EjecutaConsulta("CREATE PROCEDURE CuentaPorNombre AS SELECT Codigo, Saldo FROM Cuenta WHERE Nombre = @P_Nombre;", CommandType.Text);
            db.EjecutaConsulta("CREATE PROCEDURE Renombrar AS UPDATE Cuenta SET Nombre = @P_Nuevo WHERE Nombre = @P_Viejo;", CommandType.Text);
            db.EjecutaConsulta(@"CREATE PROCEDURE AltaCuenta AS
                INSERT INTO Cuenta (Codigo, Nombre, Saldo) VALUES (@P_Codigo, @P_Nombre, @P_Saldo);
                SET @P_Id = last_insert_rowid();", CommandType.Text);
        }
    }

    [CollectionDefinition("ServidorSql")]
    public class ColeccionServidorSql : ICollectionFixture<ServidorDePruebas>
    {
    }
}
