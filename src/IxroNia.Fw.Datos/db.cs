using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.OleDb;


namespace IxroNia.Fw.Datos
{
    /// <summary>
    /// Static data access over SQL Server. Each thread gets one open SqlConnection, cached in
    /// conexiones and reused until AutenticarUsuario disposes them all. Commands take part in the
    /// thread's Transaccion when one is open.
    /// </summary>
    public static class db
    {
        static string usuario;
        static string usuarioSql;
        static int usuarioInt;
        static string cadenaDeConexion;
        static string contrasenia;
        static bool ContraseniaEncriptada;
        /// <summary>
        /// Empty means no application role is applied to new connections.
        /// </summary>
        static string RolAplicacion = string.Empty;
        static string ContraseniaRolAplicacion = string.Empty;

        /// <summary>
        /// Keyed by the Thread object. ConexionActual adds entries, and only AutenticarUsuario
        /// removes them, all at once.
        /// </summary>
        private static Dictionary<System.Threading.Thread, SqlConnection> conexiones = new Dictionary<System.Threading.Thread, SqlConnection>();

        #region Atributos públicos
        /// <summary>
        /// Usuario de la conexión actual
        /// </summary>
        public static string Usuario
        {
            get
            {
                // With no explicit user, the name is read from the "User ID=" segment of the
                // connection string. The last matching segment wins, and "" is returned when none
                // matches. The segment must start with exactly that text: "; User ID=a", with a
                // leading space, does not match.
                if (usuario == null)
                {
                    string retorno = "";
                    foreach (string cadenaTemporal in CadenaDeConexion.Split(';'))
                    {
                        if (cadenaTemporal.StartsWith(@"User ID="))
                        {
                            // Takes everything after the first '='. For "User ID=abc", IndexOf
                            // gives 7, so Substring(8, 11 - 7 - 1) returns "abc".
                            retorno = cadenaTemporal.Substring(cadenaTemporal.IndexOf("=") + 1, cadenaTemporal.Length - cadenaTemporal.IndexOf("=") - 1);
                        }
                    }
                    return retorno;
                }
                else return usuario;
            }
            set
            {
                usuario = value;
            }
        }
        public static int UsuarioInt
        {
            get
            {
                return usuarioInt;
            }
            set
            {
                usuarioInt = value;
            }
        }
        /// <summary>
        /// Contraseña del usuario de la conexión actual
        /// </summary>
        public static string Contrasenia
        {
            get
            {
                return contrasenia;
            }
        }
        /// <summary>
        /// Servidor de la conexión actual
        /// </summary>
        public static string Servidor
        {
            get
            {
                string retorno = "";
                // Same segment parsing as Usuario, on "Data Source=". "" is returned when it is
                // absent.
                foreach (string cadenaTemporal in CadenaDeConexion.Split(';'))
                {
                    if (cadenaTemporal.StartsWith(@"Data Source="))
                    {
                        retorno = cadenaTemporal.Substring(cadenaTemporal.IndexOf("=") + 1, cadenaTemporal.Length - cadenaTemporal.IndexOf("=") - 1);
                    }
                }
                return retorno;
            }
        }
        /// <summary>
        /// Nombre de la única base de datos a la que se tiene acceso a través de la conexión actual
        /// </summary>
        public static string BaseDeDatos
        {
            get
            {
                string retorno = "";
                // Same segment parsing as Usuario, on "Initial Catalog=".
                foreach (string cadenaTemporal in CadenaDeConexion.Split(';'))
                {
                    if (cadenaTemporal.StartsWith(@"Initial Catalog="))
                    {
                        retorno = cadenaTemporal.Substring(cadenaTemporal.IndexOf("=") + 1, cadenaTemporal.Length - cadenaTemporal.IndexOf("=") - 1);
                    }
                }
                return retorno;
            }
        }
        #endregion

        #region Métodos públicos de consulta
        /// <summary>
        /// Retorna si la consulta pasada por parámetro no contiene registros
        /// </summary>
        public static bool Consulta_Vacia(DataTable dt)
        {
            // A null table throws NullReferenceException.
            return dt.Rows.Count <= 0;
        }
        /// <summary>
        /// Retorna un DataTable que retorna como resultado de ejecutar el select sobre el SqlServer. El select se ejecuta
        /// sobre la conexión actual
        /// </summary>
        public static DataTable Dispara_Consulta(string SqlString, SqlConnection conexion)
        {
            try
            {
                DataSet dts = new DataSet();
                // Fill adds no table when the statement returns no result set, and then Tables[0]
                // throws IndexOutOfRangeException. A SELECT with zero rows still gets a table with
                // its columns.
                SqlDataAdapter adapter = new SqlDataAdapter(new SqlCommand(SqlString, conexion));
                adapter.Fill(dts);
                return dts.Tables[0];
            }
            catch (SqlException sqle)
            {
                // DecidirSobreSqlException always throws, so callers see a mapped data-layer
                // exception, not the raw SqlException.
                DecidirSobreSqlException(sqle);
                throw sqle;
            }

        }

        public static DataTable Dispara_Consulta(string SqlString, SqlConnection conexion, int timeOut)
        {
            try
            {
                DataSet dts = new DataSet();
                // timeOut is in seconds. Per SqlCommand, 0 means wait with no limit.
                SqlDataAdapter adapter = new SqlDataAdapter(new SqlCommand(SqlString, conexion) { CommandTimeout = timeOut });
                // Fill returns the row count. A result with zero rows therefore gives a new
                // DataTable without the query's columns, unlike the overload without a timeout.
                if (adapter.Fill(dts) > 0)
                {
                    return dts.Tables[0];
                }
                else
                {
                    return new DataTable();
                }
            }
            catch (SqlException sqle)
            {
                DecidirSobreSqlException(sqle);
                throw sqle;
            }
        }
        /// <summary>
        /// Retorna un DataTable que retorna como resultado de ejecutar el select sobre el SqlServer. El select se ejecuta
        /// sobre la conexión actual
        /// </summary>
        public static DataTable Dispara_Consulta(string SqlString)
        {
            // The command is not given Transaccion.TransaccionActual. SqlClient rejects a command
            // without its transaction while one is pending on the connection, so inside a
            // Transaccion use EjecutaConsulta.
            return Dispara_Consulta(SqlString, ConexionActual());
        }
        public static DataTable Dispara_Consulta(string SqlString, int timeOut)
        {
            return Dispara_Consulta(SqlString, ConexionActual(), timeOut);
        }

        /// <summary>
        /// Realiza la ejecución de un comando SQL no parametrizado
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <param name="dt">datatable con el resultado</param>
        /// <returns>true si se ejecutó correctamente</returns>
        public static bool Dispara_Consulta(string SqlString, ref DataTable dt)
        {
            try
            {
                // Any exception, mapped ones included, becomes false, and dt keeps its previous
                // value.
                dt = Dispara_Consulta(SqlString);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool Dispara_Consulta(string SqlString, ref DataTable dt, SqlConnection conexion)
        {
            try
            {
                // Unlike the overload above, errors propagate instead of returning false.
                dt = Dispara_Consulta(SqlString, conexion);
                return true;
            }
            catch (Exception er)
            {
                throw er;
            }
        }

        public static bool Dispara_Consulta(string SqlString, ref DataTable dt, SqlConnection conexion, int timeOut)
        {
            try
            {
                dt = Dispara_Consulta(SqlString, conexion, timeOut);
                return true;
            }
            catch (Exception er)
            {
                throw er;
            }
        }

        /// <summary>
        /// Realiza la ejecución de un comando SQL parametrizado, cargando los parámetros a partir de una lista. No se permite
        /// comando del tipo INSERT, UPDATE o DELETE
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <param name="p">Parámetros a cargar.</param>
        /// <returns>DataSet con el resultado de la consulta.</returns>
        public static DataSet EjecutaConsulta(string SqlString, List<ParametroSP> p)
        {
            DataSet retorno = null;
            using (SqlCommand comando = new SqlCommand())
            {
                comando.CommandText = SqlString;
                // SqlString is always run as a stored procedure name. Plain SQL text needs the
                // CommandType overload. A null p runs with no parameters.
                comando.CommandType = CommandType.StoredProcedure;
                if (p != null) PreparaSqlComand(comando, p);
                retorno = EjecutarConsulta(comando);
            }
            return retorno;
        }

        /// <summary>
        /// Realiza la ejecución de un comando SQL parametrizado, cargando los parámetros a partir de un diccionario. No se permite
        /// comando del tipo INSERT, UPDATE o DELETE.
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <param name="p">Parámetros a cargar. Clave: Nombre del parámetro. Valor: Valor del parámetro.</param>
        /// <returns>DataSet con el resultado de la consulta.</returns>
        public static DataSet EjecutaConsulta(string SqlString, Dictionary<string, string> p)
        {
            DataSet retorno = null;
            using (SqlCommand comando = new SqlCommand())
            {
                comando.CommandText = SqlString;
                comando.CommandType = CommandType.StoredProcedure;
                if (p != null)
                    PreparaSqlComand(comando, p);
                retorno = EjecutarConsulta(comando);
            }
            return retorno;
        }

        /// <summary>
        /// Realiza la ejecución de un comando SQL no parametrizado. No se permite
        /// comando del tipo INSERT, UPDATE o DELETE.
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <returns>DataSet con el resultado de la consulta.</returns>
        public static DataSet EjecutaConsulta(string SqlString)
        {
            Dictionary<string, string> parametros = null;
            return EjecutaConsulta(SqlString, parametros);
        }

        /// <summary>
        /// Realiza la ejecución de un comando SQL no parametrizado. No se permite
        /// comando del tipo INSERT, UPDATE o DELETE.
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <returns>DataSet con el resultado de la consulta.</returns>
        public static DataSet EjecutaConsulta(string SqlString, CommandType commandType)
        {
            ColeccionParametros parametros = null;
            return EjecutaConsulta(SqlString, parametros, commandType, null);
        }

        /// <summary>
        /// Realiza la ejecución de un comando SQL parametrizado, cargando los parámetros a partir de un diccionario. No se permite
        /// comando del tipo INSERT, UPDATE o DELETE.
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <param name="p">Parámetros a cargar. Clave: Nombre del parámetro. Valor: Valor del parámetro.</param>
        /// <returns>DataSet con el resultado de la consulta.</returns>
        public static DataSet EjecutaConsulta(string SqlString, ColeccionParametros p)
        {
            return EjecutaConsulta(SqlString, p, CommandType.StoredProcedure, null);
        }

        /// <summary>
        /// Realiza la ejecución de un comando SQL parametrizado, cargando los parámetros a partir de un diccionario. No se permite
        /// comando del tipo INSERT, UPDATE o DELETE.
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <param name="p">Parámetros a cargar. Clave: Nombre del parámetro. Valor: Valor del parámetro.</param>
        /// <returns>DataSet con el resultado de la consulta.</returns>
        public static DataSet EjecutaConsulta(string SqlString, ColeccionParametros p, ColeccionParametros pS)
        {
            return EjecutaConsulta(SqlString, p, CommandType.StoredProcedure, pS);
        }

        public static DataSet EjecutaConsulta(string SqlString, ColeccionParametros p, CommandType commandType, ColeccionParametros pS)
        {
            DataSet retorno = null;
            using (SqlCommand comando = new SqlCommand())
            {
                comando.CommandText = SqlString;
                comando.CommandType = commandType;
                // EjecutarConsulta sets the timeout again to the same 24000 seconds, which is 400
                // minutes.
                comando.CommandTimeout = 24000; // Tiempo de espera elevado
                if (p != null) PreparaSqlComand(comando, p, pS);
                retorno = EjecutarConsulta(comando);
                // Output values are written back into pS under the caller's keys, so pS is also
                // the result. This requires p to be non-null, because PreparaSqlComand adds the
                // output parameters only then.
                if (p != null && pS != null)
                {
                    // The keys are copied to a list first, so writing values through the indexer
                    // does not modify the collection being enumerated.
                    foreach (string clave in new List<string>(pS.Keys))
                    {
                        // Output parameters are Variant, so each value arrives as the matching CLR
                        // type, or as DBNull when the procedure leaves it unset.
                        pS[clave] = comando.Parameters["@P_" + clave].Value;
                    }
                }
            }
            return retorno;
        }
        #endregion

        #region Métodos públicos de comando
        /// <summary>
        /// Realiza la ejecución de un comando SQL parametrizado, cargando los parámetros a partir de una lista. No se permite
        /// comando del tipo SELECT.
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <param name="p">Parámetros a cargar.</param>
        /// <returns>Cantidad de registros afectados</returns>
        public static int EjecutaComando(string SqlString, List<ParametroSP> p)
        {
            using (SqlCommand comando = new SqlCommand())
            {
                comando.CommandText = SqlString;
                comando.CommandType = CommandType.StoredProcedure;
                if (p != null) PreparaSqlComand(comando, p);
                // Returns ExecuteNonQuery's count of affected rows. A procedure running with SET
                // NOCOUNT ON gives -1.
                return EjecutarComando(comando);
            }
        }

        /// <summary>
        /// Realiza la ejecución de un comando SQL parametrizado, cargando los parámetros a partir de un diccionario. No se permite
        /// comando del tipo SELECT.
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <param name="p">Parámetros a cargar. Clave: Nombre del parámetro. Valor: Valor del parámetro.</param>
        /// <returns>Cantidad de registros afectados</returns>
        public static int EjecutaComando(string SqlString, Dictionary<string, string> p)
        {
            using (SqlCommand comando = new SqlCommand())
            {
                comando.CommandText = SqlString;
                comando.CommandType = CommandType.StoredProcedure;
                if (p != null) PreparaSqlComand(comando, p);
                return EjecutarComando(comando);
            }
        }

        /// <summary>
        /// Realiza la ejecución de un comando SQL parametrizado, cargando los parámetros a partir de un diccionario. No se permite
        /// comando del tipo SELECT.
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <param name="p">Parámetros a cargar. Clave: Nombre del parámetro. Valor: Valor del parámetro.</param>
        /// <returns>Cantidad de registros afectados</returns>
        public static int EjecutaComando(string SqlString, ColeccionParametros p)
        {
            using (SqlCommand comando = new SqlCommand())
            {
                comando.CommandText = SqlString;
                comando.CommandType = CommandType.StoredProcedure;
                if (p != null) PreparaSqlComand(comando, p);
                return EjecutarComando(comando);
            }
        }

        /// <summary>
        /// Realiza la ejecución de un comando SQL no parametrizado. No se permite
        /// comando del tipo SELECT.
        /// </summary>
        /// <param name="SqlString">Comando SQL a ejecutar</param>
        /// <returns>Cantidad de registros afectados</returns>
        public static int EjecutaComando(string SqlString)
        {
            // The cast selects the ColeccionParametros overload. A bare null would be ambiguous
            // among the three parameter overloads.
            return EjecutaComando(SqlString, (ColeccionParametros)null);
        }
        #endregion

        #region Métodos privados
        private static int PreparaSqlComand(SqlCommand oCmd, List<ParametroSP> p)
        {
            foreach (ParametroSP tupla in p)
            {
                // An empty Valor is not sent, which leaves the procedure's default for that
                // parameter. A null Valor does not equal string.Empty and is still added.
                if (tupla.Valor != string.Empty)
                {
                    // Nombre is used as given, without the "@P_" prefix the other overloads add.
                    oCmd.Parameters.AddWithValue(tupla.Nombre, tupla.Valor);
                }
            }
            return 1;
        }


        private static int PreparaSqlComand(SqlCommand oCmd, Dictionary<string, string> p)
        {
            foreach (KeyValuePair<string, string> kvp in p)
            {
                // Every entry is sent, empty strings included, under "@P_" plus the key. For
                // example, key "Id" becomes "@P_Id".
                oCmd.Parameters.AddWithValue("@P_" + kvp.Key, kvp.Value);
            }
            return 1;
        }

        private static int PreparaSqlComand(SqlCommand oCmd, ColeccionParametros p, ColeccionParametros pS = null)
        {
            foreach (KeyValuePair<string, object> kvp in p)
            {
                // Null values and values whose ToString() is "" are left out, so the procedure's
                // own default applies.
                if (kvp.Value != null && kvp.Value.ToString() != "")
                {
                    object obj = kvp.Value;
                    // Any value whose text parses as a GUID, strings included, is sent as a Guid
                    // so it binds as uniqueidentifier.
                    if (Misc.esGUID(obj.ToString()))
                    {
                        obj = new Guid(obj.ToString());
                    }

                    oCmd.Parameters.AddWithValue("@P_" + kvp.Key, obj);
                }
            }

            if (pS != null)
            {
                foreach (KeyValuePair<string, object> kvp in pS)
                {
                    // Output parameters use the same "@P_" prefix. The values the caller put in pS
                    // are not sent.
                    SqlParameter myOutput = new SqlParameter("@P_" + kvp.Key, SqlDbType.Variant);
                    myOutput.Direction = System.Data.ParameterDirection.Output;
                    oCmd.Parameters.Add(myOutput);
                }
            }

            return 1;
        }

        internal static DataSet EjecutarConsulta(SqlCommand comando)
        {
            // Always uses the calling thread's connection and its open transaction, replacing
            // whatever the command had before.
            comando.Connection = ConexionActual();
            comando.Transaction = Transaccion.TransaccionActual;
            // 24000 seconds is 400 minutes. This replaces any timeout the caller set on the
            // command.
            comando.CommandTimeout = 24000;

            DataSet retorno = new DataSet();

            try
            {
                // Serializes use of the connection. AutenticarUsuario takes the same lock before
                // disposing it.
                lock (comando.Connection)
                {
                    using (DataAdapter adapter = new SqlDataAdapter(comando))
                    {
                        adapter.Fill(retorno);
                    }
                }

            }
            catch (SqlException sqle)
            {
                // DecidirSobreSqlException always throws, so the DataSet is returned only on
                // success.
                DecidirSobreSqlException(sqle);
            }
            return retorno;
        }

        internal static int EjecutarComando(SqlCommand comando)
        {
            comando.Connection = ConexionActual();
            comando.Transaction = Transaccion.TransaccionActual;
            comando.CommandTimeout = 24000;


            try
            {
                lock (comando.Connection)
                {
                    return comando.ExecuteNonQuery();
                }
            }
            catch (SqlException sqle)
            {
                DecidirSobreSqlException(sqle);
                throw sqle;
            }
        }

        /// <summary>
        /// Retorna la conexión a la base de datos con los parámetros del App.config
        /// </summary>
        public static SqlConnection ConexionActual()
        {
            // Guards the shared Dictionary. The connection is also opened while the lock is held,
            // so other threads wait for that open to finish.
            lock (conexiones)
            {
                if (!conexiones.ContainsKey(System.Threading.Thread.CurrentThread))
                {
                    try
                    {
                        SqlConnection nuevaConexion = new SqlConnection(CadenaDeConexion);
                        nuevaConexion.Open();
                        // Registered before SetearRol, which calls ConexionActual again. The lock
                        // is re-entrant on the same thread, and the stored entry is returned
                        // instead of a second connection being opened.
                        conexiones.Add(System.Threading.Thread.CurrentThread, nuevaConexion);

                        // An application role applies per connection, so it is set on every new
                        // connection.
                        if (RolAplicacion != String.Empty)
                        {
                            SetearRol(RolAplicacion, ContraseniaRolAplicacion, ContraseniaEncriptada);
                        }
                    }
                    catch (SqlException sqle)
                    {
                        // When Open fails nothing is stored, and the next call tries again.
                        DecidirSobreSqlException(sqle);
                        throw sqle;
                    }
                }
                return conexiones[System.Threading.Thread.CurrentThread];
            }
        }

        private static void DecidirSobreSqlException(SqlException sqle)
        {
            // Always throws. Every path wraps the SqlException in a data-layer exception or
            // ExcepcionUsuario, with the SqlException as the inner exception.
            switch (sqle.Number)
            {
                case -1:
                    throw new ServidorNoEncontradoException(sqle.Message, sqle);
                case 201:
                    throw new ParametroNoDefinidoException(sqle.Message, sqle);
                case 229:
                    throw new CapaDatosException(sqle.Message, sqle);
                case 544:
                    throw new CapaDatosException(sqle.Message, sqle);
                case 18456:
                    throw new UsuarioInvalidoException(sqle.Message, sqle);
                case 547:
                    /* La Restriccion tiene el siguiente formato:
                     * The ALTER TABLE statement conflicted with the CHECK constraint \"CK_Tabla_Columna\"
                     */
                    Regex rex = new Regex(@".*""(CK_[^""]*)"".*");
                    // Picks out only quoted names starting with CK_. For "...constraint
                    // \"CK_Tabla_Columna\"", group 1 is CK_Tabla_Columna.
                    Match match = rex.Match(sqle.Message);
                    if (match.Groups.Count == 2)
                    {
                        throw new RestriccionException(sqle.Message, sqle, match.Groups[1].Value);
                    }
                    else throw new CapaDatosException(sqle.Message, sqle);
                case 50000:
                    throw new ExcepcionUsuario(sqle.Message, sqle);
                default:
                    throw new CapaDatosException(sqle.Message, sqle);
            }
        }

        public static string CadenaDeConexion
        {
            get
            {
                // When nothing has been set, the configured "cadenaDeConexion" entry is used as
                // is, with no credentials appended. A value that has been set must end in ';',
                // because the credentials are concatenated directly: "Data Source=x;" becomes
                // "Data Source=x;User ID=u;Password=p;".
                if (cadenaDeConexion == null)
                {
                    return Misc.connectionStrings("cadenaDeConexion");
                }
                else return cadenaDeConexion + "User ID=" + usuarioSql + ";Password=" + contrasenia + ";";
            }
            set
            {
                cadenaDeConexion = value;
            }
        }

        /// <summary>
        /// Changes the credentials for all threads. Every cached connection is disposed, and the
        /// calling thread reconnects at once, so bad credentials throw here.
        /// </summary>
        public static void AutenticarUsuario(string pUsuario, string pContrasenia)
        {
            usuario = pUsuario;
            usuarioSql = pUsuario;
            contrasenia = pContrasenia;
            lock (conexiones)
            {
                foreach (SqlConnection conexion in conexiones.Values)
                {
                    // Waits for any command running on that connection before disposing it.
                    lock (conexion)
                    {
                        conexion.Dispose();
                    }
                }
                conexiones.Clear();
            }
            // Opening with the new credentials makes a login failure surface here as a mapped
            // exception.
            ConexionActual();
        }

        public static void AutenticarUsuario(string usuarioSql, string contraseniaUsuarioSql, string rolAplicacion, string contraseniaRolAplicacion, string usuarioAplicacion, bool contraseniaEncriptada)
        {
            // The role settings are stored before reconnecting so that ConexionActual applies the
            // role to the new connection.
            RolAplicacion = rolAplicacion;
            ContraseniaRolAplicacion = contraseniaRolAplicacion;
            ContraseniaEncriptada = contraseniaEncriptada;
            AutenticarUsuario(usuarioSql, contraseniaUsuarioSql);
            // Set after the base overload, so Usuario reports the application user name rather
            // than the SQL login.
            usuario = usuarioAplicacion;
        }

        private static void SetearRol(string rolAplicacion, string contraseniaRolAplicacion, bool contraseniaEncriptada)
        {
            // Uses the thread's open transaction, if any, because SqlClient requires it on a
            // connection with a pending transaction.
            SqlCommand comando = new SqlCommand("sp_setapprole", ConexionActual(), Transaccion.TransaccionActual);
            comando.CommandType = CommandType.StoredProcedure;
            comando.Parameters.AddWithValue("rolename", rolAplicacion);
            comando.Parameters.AddWithValue("password", contraseniaRolAplicacion);

            try
            {
                lock (comando.Connection)
                {
                    comando.ExecuteNonQuery();
                }
            }
            catch (SqlException sqle)
            {
                DecidirSobreSqlException(sqle);
                throw sqle;
            }
        }
        #endregion
    }
}
