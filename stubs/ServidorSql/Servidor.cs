// Sustituto de SQL Server para IxroNia.Fw.Datos (no es SQL Server): atiende el protocolo TDS en 127.0.0.1 y ejecuta
// el SQL en SQLite (Microsoft.Data.Sqlite), un archivo <carpeta>/<catálogo>.db por base de datos.
// Inicio: dotnet run --project stubs/ServidorSql -- <puerto> <carpeta> <usuario:contraseña>... [rol=<rol>:<contraseña>]...
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace ServidorSql
{
    public class Servidor
    {
        readonly int puerto;
        readonly string carpeta;
        readonly Dictionary<string, string> usuarios;
        readonly Dictionary<string, string> roles;

        public Servidor(int puerto, string carpeta, Dictionary<string, string> usuarios, Dictionary<string, string> roles)
        {
            this.puerto = puerto;
            this.carpeta = carpeta;
            this.usuarios = usuarios;
            this.roles = roles;
        }

        public static void Main(string[] args)
        {
            Dictionary<string, string> usuarios = new Dictionary<string, string>();
            Dictionary<string, string> roles = new Dictionary<string, string>();
            foreach (string argumento in args.Skip(2))
            {
                bool esRol = argumento.StartsWith("rol=");
                string[] partes = argumento.Substring(esRol ? 4 : 0).Split(':', 2);
                (esRol ? roles : usuarios)[partes[0]] = partes[1];
            }
            new Servidor(int.Parse(args[0]), args[1], usuarios, roles).Iniciar();
            Console.WriteLine("ServidorSql escuchando en 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Escucha en 127.0.0.1 y atiende cada conexión en su propio hilo.
        /// </summary>
        public void Iniciar()
        {
            Directory.CreateDirectory(carpeta);
            TcpListener escucha = new TcpListener(IPAddress.Loopback, puerto);
            escucha.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient cliente = escucha.AcceptTcpClient();
                    new Thread(() => Atender(cliente)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        void Atender(TcpClient cliente)
        {
            Sesion sesion = new Sesion { Servidor = this };
            using (cliente)
            using (NetworkStream flujo = cliente.GetStream())
            {
                try
                {
                    while (true)
                    {
                        byte[] mensaje = Respuesta.LeerMensaje(flujo, out byte tipo);
                        Respuesta respuesta = new Respuesta();
                        bool seguir = sesion.Atender(tipo, mensaje, respuesta);
                        respuesta.Enviar(flujo);
                        if (!seguir) break;
                    }
                }
                catch (Exception)
                {
                    // El cliente cerró la conexión, o el mensaje no se pudo leer: se cierra la conexión.
                }
                finally
                {
                    // Cerrar la conexión de SQLite deshace la transacción que haya quedado abierta.
                    sesion.Conexion?.Dispose();
                }
            }
        }

        class ErrorSql : Exception
        {
            public int Numero;

            public ErrorSql(int numero, string mensaje)
                : base(mensaje)
            {
                Numero = numero;
            }
        }

        class Sesion
        {
            public Servidor Servidor;
            public SqliteConnection Conexion;
            string usuarioActual;

            public bool Atender(byte tipo, byte[] mensaje, Respuesta r)
            {
                if (tipo == 0x12)
                {
                    r.PreLogin();
                    return true;
                }
                if (tipo == 0x10)
                {
                    return Ingresar(mensaje, r);
                }
                BinaryReader l = new BinaryReader(new MemoryStream(mensaje));
                l.ReadBytes(l.ReadInt32() - 4); // ALL_HEADERS
                string procedimiento = "";
                byte tokenFinal = tipo == 0x03 ? (byte)0xFE : (byte)0xFD;
                try
                {
                    if (tipo == 0x01)
                    {
                        Lote(Encoding.Unicode.GetString(mensaje, (int)l.BaseStream.Position, mensaje.Length - (int)l.BaseStream.Position), r);
                    }
                    else if (tipo == 0x03)
                    {
                        ushort largo = l.ReadUInt16();
                        // Of the numbered procedures only id 10, sp_executesql, is recognized; any
                        // other id becomes "?" and fails as an unknown procedure, where SQL Server
                        // would run it.
                        procedimiento = largo == 0xFFFF ? (l.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(l.ReadBytes(largo * 2));
                        Rpc(procedimiento, l, r);
                    }
                    else if (tipo == 0x0E)
                    {
                        Transaccion(l.ReadUInt16(), r);
                    }
                }
                catch (Exception e)
                {
                    ErrorSql error = e as ErrorSql;
                    // Every error other than ErrorSql, including SQLite syntax errors and a failed
                    // sp_setapprole, goes out as number 102, whereas SQL Server sends each error
                    // its own number.
                    r.Error(error == null ? 102 : error.Numero, e.Message, procedimiento);
                    r.Done(tokenFinal, 2, 0, 0);
                }
                return true;
            }

            static string Texto(byte[] m, int posicion, bool esClave = false)
            {
                byte[] bytes = new byte[BitConverter.ToUInt16(m, posicion + 2) * 2];
                Array.Copy(m, BitConverter.ToUInt16(m, posicion), bytes, 0, bytes.Length);
                for (int i = 0; esClave && i < bytes.Length; i++)
                {
                    int b = bytes[i] ^ 0xA5;
                    bytes[i] = (byte)((b << 4) | (b >> 4));
                }
                return Encoding.Unicode.GetString(bytes);
            }

            bool Ingresar(byte[] m, Respuesta r)
            {
                string usuario = Texto(m, 40);
                string baseDeDatos = Texto(m, 68);
                if (!Servidor.usuarios.TryGetValue(usuario, out string clave) || clave != Texto(m, 44, true))
                {
                    r.Error(18456, "Login failed for user '" + usuario + "'.", "");
                    r.Done(0xFD, 2, 0, 0);
                    return false;
                }
                baseDeDatos = baseDeDatos == "" ? "master" : baseDeDatos;
                usuarioActual = usuario;
                Conexion = new SqliteConnection("Data Source=" + Path.Combine(Servidor.carpeta, baseDeDatos + ".db") + ";Pooling=False");
                Conexion.Open();
                // USER_NAME() returns the login name, or the role after sp_setapprole; in SQL
                // Server it returns the database user name, which can differ from the login.
                Conexion.CreateFunction("USER_NAME", () => usuarioActual);
                Ejecutar("CREATE TABLE IF NOT EXISTS ServidorSql_procedimientos (nombre TEXT PRIMARY KEY COLLATE NOCASE, cuerpo TEXT)", null).Dispose();
                r.IngresoCorrecto(baseDeDatos);
                return true;
            }

            SqliteDataReader Ejecutar(string sql, Dictionary<string, object> parametros)
            {
                SqliteCommand comando = Conexion.CreateCommand();
                comando.CommandText = sql;
                foreach (KeyValuePair<string, object> parametro in parametros ?? new Dictionary<string, object>())
                {
                    comando.Parameters.AddWithValue(parametro.Key, parametro.Value ?? DBNull.Value);
                }
                return comando.ExecuteReader();
            }

            void Lote(string texto, Respuesta r)
            {
                // A procedure is stored as raw text, and only when CREATE PROCEDURE starts the
                // batch; its parameters are never declared and its body is not checked until it
                // runs, unlike SQL Server, which compiles it and requires declared parameters.
                Match creacion = Regex.Match(texto, @"^\s*CREATE\s+PROC(EDURE)?\s+(\S+)\s+AS\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (creacion.Success)
                {
                    Dictionary<string, object> procedimiento = new Dictionary<string, object> { { "@nombre", creacion.Groups[2].Value }, { "@cuerpo", creacion.Groups[3].Value } };
                    Ejecutar("INSERT OR REPLACE INTO ServidorSql_procedimientos VALUES (@nombre, @cuerpo)", procedimiento).Dispose();
                }
                else
                {
                    Sentencias(texto, new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase), "", 0xFD, r);
                }
                r.Done(0xFD, 0, 0, 0);
            }

            void Rpc(string procedimiento, BinaryReader l, Respuesta r)
            {
                l.ReadUInt16(); // opciones
                Dictionary<string, object> parametros = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                List<string> nombres = new List<string>();
                List<string> salida = new List<string>();
                while (l.BaseStream.Position < l.BaseStream.Length)
                {
                    string nombre = Encoding.Unicode.GetString(l.ReadBytes(l.ReadByte() * 2));
                    bool esSalida = (l.ReadByte() & 1) != 0;
                    nombre = nombre == "" ? "#" + nombres.Count : nombre.StartsWith("@") ? nombre : "@" + nombre;
                    parametros[nombre] = Respuesta.LeerValor(l);
                    nombres.Add(nombre);
                    if (esSalida) salida.Add(nombre);
                }
                if (procedimiento == "sp_executesql")
                {
                    Sentencias((string)parametros["#0"], parametros, procedimiento, 0xFF, r);
                }
                else if (procedimiento.Equals("sp_setapprole", StringComparison.OrdinalIgnoreCase))
                {
                    string rol = Convert.ToString(parametros["@rolename"]);
                    if (!Servidor.roles.TryGetValue(rol, out string clave) || clave != Convert.ToString(parametros["@password"]))
                    {
                        throw new Exception("Application role '" + rol + "' could not be activated: wrong name or password.");
                    }
                    usuarioActual = rol;
                }
                else
                {
                    using (SqliteDataReader lector = Ejecutar("SELECT cuerpo FROM ServidorSql_procedimientos WHERE nombre = @nombre", new Dictionary<string, object> { { "@nombre", procedimiento } }))
                    {
                        if (!lector.Read()) throw new ErrorSql(2812, "Could not find stored procedure '" + procedimiento + "'.");
                        Sentencias(lector.GetString(0), parametros, procedimiento, 0xFF, r);
                    }
                }
                r.ResultadoRpc(salida, parametros, nombres);
            }

            /// <summary>
            /// Ejecuta una a una las sentencias del texto; SET @P_x = expresión asigna el parámetro.
            /// </summary>
            void Sentencias(string texto, Dictionary<string, object> parametros, string procedimiento, byte tokenDone, Respuesta r)
            {
                int inicio = 0;
                for (int i = 0; i <= texto.Length; i++)
                {
                    // Statements are split with SQLite's completeness check and run as SQLite SQL,
                    // so T-SQL syntax that SQLite lacks fails here even though SQL Server accepts
                    // it.
                    if (i < texto.Length && (texto[i] != ';' || SQLitePCL.raw.sqlite3_complete(texto.Substring(inicio, i + 1 - inicio)) == 0)) continue;
                    string sentencia = texto.Substring(inicio, Math.Min(i + 1, texto.Length) - inicio).Trim();
                    inicio = i + 1;
                    if (sentencia.Trim(';') == "") continue;
                    // SET @name = expression is the only assignment understood; it is run as
                    // SELECT expression and keeps the first column of the first row.
                    Match asignacion = Regex.Match(sentencia, @"^SET\s+(@\w+)\s*=\s*(.*?);?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    try
                    {
                        using (SqliteDataReader lector = Ejecutar(asignacion.Success ? "SELECT " + asignacion.Groups[2].Value : sentencia, parametros))
                        {
                            List<object[]> filas = new List<object[]>();
                            while (lector.Read())
                            {
                                object[] fila = new object[lector.FieldCount];
                                for (int j = 0; j < fila.Length; j++)
                                {
                                    fila[j] = lector.IsDBNull(j) ? null : lector.GetValue(j);
                                }
                                filas.Add(fila);
                            }
                            if (asignacion.Success)
                            {
                                parametros[asignacion.Groups[1].Value] = filas[0][0];
                            }
                            else if (lector.FieldCount > 0)
                            {
                                r.Filas(Enumerable.Range(0, lector.FieldCount).Select(lector.GetName).ToArray(), filas);
                                r.Done(tokenDone, 0x11, 0xC1, filas.Count);
                            }
                            else
                            {
                                // Sólo INSERT, UPDATE y DELETE cuentan filas: tras otras sentencias SQLite repite la cuenta anterior.
                                bool cuenta = Regex.IsMatch(sentencia, @"^(INSERT|UPDATE|DELETE|REPLACE)\b", RegexOptions.IgnoreCase);
                                r.Done(tokenDone, (ushort)(cuenta ? 0x11 : 0x01), 0xC3, cuenta ? lector.RecordsAffected : 0);
                            }
                        }
                    }
                    catch (InvalidOperationException e) when (e.Message.StartsWith("Must add values"))
                    {
                        // A missing parameter is found only when a statement uses it, and only the
                        // first one is named; SQL Server checks against the declared list before
                        // running.
                        string faltante = Regex.Matches(Regex.Replace(sentencia, "'([^']|'')*'", ""), @"@\w+").Select(m => m.Value).First(n => !parametros.ContainsKey(n));
                        throw new ErrorSql(201, "Procedure or function '" + procedimiento + "' expects parameter '" + faltante + "', which was not supplied.");
                    }
                    catch (SqliteException e) when (e.SqliteExtendedErrorCode == 275)
                    {
                        string restriccion = Regex.Match(e.Message, @"CHECK constraint failed: (.*)'\.$").Groups[1].Value;
                        throw new ErrorSql(547, "The " + sentencia.Split(' ', '\t', '\r', '\n')[0].ToUpperInvariant() + " statement conflicted with the CHECK constraint \"" + restriccion + "\".");
                    }
                    catch (SqliteException e) when (e.SqliteExtendedErrorCode == 1811)
                    {
                        throw new ErrorSql(50000, Regex.Match(e.Message, @"^SQLite Error 19: '(.*)'\.$", RegexOptions.Singleline).Groups[1].Value);
                    }
                }
            }

            void Transaccion(ushort pedido, Respuesta r)
            {
                byte[] descriptor = Respuesta.BVarbyte(BitConverter.GetBytes(1L));
                // Only request 5 begins and 7 commits; every other request rolls back, and the
                // descriptor is always 1, unlike SQL Server's distinct transactions and
                // savepoints.
                string sentencia = pedido == 5 ? "BEGIN" : pedido == 7 ? "COMMIT" : "ROLLBACK";
                Ejecutar(sentencia, null).Dispose();
                r.EnvChange((byte)(pedido == 5 ? 8 : pedido == 7 ? 9 : 10), pedido == 5 ? descriptor : new byte[] { 0 }, pedido == 5 ? new byte[] { 0 } : descriptor);
                r.Done(0xFD, 0, 0, 0);
            }
        }
    }
}
