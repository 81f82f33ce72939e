/*
 * Runs a sample against the database named in the configuration. It creates and empties a Producto
 * table whose CHECK constraint requires a positive price, and defines two procedures. Then it
 * inserts two rows inside a transaction and inserts a third, reading its generated Id back through
 * an output parameter. It lists the rows filtered by price and then every row, and finally shows
 * the exception raised when a price breaks the constraint. The table and procedures must be
 * created first, because every later call uses them.
 */
using System;
using System.Data;
using IxroNia.Fw.Datos;

namespace Ejemplo
{
    /// <summary>
    /// Ejemplo de uso de IxroNia.Fw.Datos contra el servidor del App.config (cadenaDeConexion).
    /// </summary>
    class Programa
    {
        static void Main()
        {
            // The DELETE runs each time, so the listings below show only the rows this run
            // inserts.
            db.EjecutaConsulta(@"CREATE TABLE IF NOT EXISTS Producto (Id INTEGER PRIMARY KEY, Nombre TEXT,
                Precio REAL CONSTRAINT CK_Producto_Precio CHECK (Precio > 0));
                DELETE FROM Producto;", CommandType.Text);
            // The procedure body names its parameters @P_Nombre, @P_Precio and @P_Id, while the
            // calls below pass Nombre, Precio and Id.
            db.EjecutaConsulta(@"CREATE PROCEDURE AltaProducto AS
                INSERT INTO Producto (Nombre, Precio) VALUES (@P_Nombre, @P_Precio);
                SET @P_Id = last_insert_rowid();", CommandType.Text);
            db.EjecutaConsulta("CREATE PROCEDURE ProductosHasta AS SELECT Id, Nombre, Precio FROM Producto WHERE Precio <= @P_Precio ORDER BY Id;", CommandType.Text);

            using (Transaccion transaccion = new Transaccion())
            {
                db.EjecutaComando("AltaProducto", new ColeccionParametros("Nombre", "Lapiz", "Precio", 1.5));
                db.EjecutaComando("AltaProducto", new ColeccionParametros("Nombre", "Cuaderno", "Precio", 4.25));
                // Both inserts are confirmed here, before the using block disposes the
                // transaction.
                transaccion.ConfirmarTransaccion();
            }

            // Id starts as null and is passed as the third argument, so after the call
            // salida["Id"] holds the value the procedure set with last_insert_rowid().
            ColeccionParametros salida = new ColeccionParametros("Id", null);
            db.EjecutaConsulta("AltaProducto", new ColeccionParametros("Nombre", "Mochila", "Precio", 30.0), salida);
            Console.WriteLine("Id de Mochila (parámetro de salida): " + salida["Id"]);

            Console.WriteLine("Productos de hasta 5:");
            // With a price limit of 5.0, this lists Lapiz (1.5) and Cuaderno (4.25) but not
            // Mochila (30.0).
            foreach (DataRow fila in db.EjecutaConsulta("ProductosHasta", new ColeccionParametros("Precio", 5.0)).Tables[0].Rows)
            {
                Console.WriteLine("  " + fila["Id"] + " " + fila["Nombre"] + " " + fila["Precio"]);
            }
            Console.WriteLine("Todos los productos:");
            foreach (DataRow fila in db.Dispara_Consulta("SELECT Nombre, Precio FROM Producto ORDER BY Id").Rows)
            {
                Console.WriteLine("  " + fila["Nombre"] + " " + fila["Precio"]);
            }

            try
            {
                // A price of -1.0 fails the check Precio > 0, so the call throws, and only the
                // exception's type and message are printed.
                db.EjecutaComando("AltaProducto", new ColeccionParametros("Nombre", "Regalo", "Precio", -1.0));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Valor rechazado: " + ex.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
