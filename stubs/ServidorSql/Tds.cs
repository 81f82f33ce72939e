// Sustituto de SQL Server para IxroNia.Fw.Datos (no es SQL Server): lectura de los mensajes TDS del cliente
// y escritura de los tokens de respuesta, según la especificación TDS y ../shared/servidor-sql.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace ServidorSql
{
    class Respuesta
    {
        static readonly byte[] colacion = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        MemoryStream datos = new MemoryStream();
        BinaryWriter e;

        public Respuesta()
        {
            e = new BinaryWriter(datos);
        }

        /// <summary>
        /// Lee un mensaje completo (uno o más paquetes) y retorna sus datos sin cabeceras.
        /// </summary>
        public static byte[] LeerMensaje(Stream flujo, out byte tipo)
        {
            MemoryStream mensaje = new MemoryStream();
            byte[] cabecera = new byte[8];
            do
            {
                flujo.ReadExactly(cabecera, 0, 8);
                byte[] paquete = new byte[((cabecera[2] << 8) | cabecera[3]) - 8];
                flujo.ReadExactly(paquete, 0, paquete.Length);
                mensaje.Write(paquete, 0, paquete.Length);
            } while ((cabecera[1] & 1) == 0);
            tipo = cabecera[0];
            return mensaje.ToArray();
        }

        /// <summary>
        /// Envía lo escrito en paquetes de respuesta (tipo 04) de a lo sumo 4096 bytes.
        /// </summary>
        public void Enviar(Stream flujo)
        {
            byte[] todo = datos.ToArray();
            int posicion = 0;
            byte numero = 1;
            do
            {
                int parte = Math.Min(4088, todo.Length - posicion);
                byte[] paquete = new byte[parte + 8];
                paquete[0] = 4;
                paquete[1] = (byte)(posicion + parte == todo.Length ? 1 : 0);
                paquete[2] = (byte)((parte + 8) >> 8);
                paquete[3] = (byte)(parte + 8);
                paquete[6] = numero++;
                Array.Copy(todo, posicion, paquete, 8, parte);
                flujo.Write(paquete, 0, paquete.Length);
                posicion += parte;
            } while (posicion < todo.Length);
        }

        public void PreLogin()
        {
            // VERSION, ENCRYPTION (02: no soportada), INSTOPT, THREADID (vacío), MARS, fin; luego sus datos.
            e.Write(new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF });
            e.Write(new byte[] { 16, 0, 0, 0, 0, 0, 2, 0, 0 });
        }

        public static byte[] BVarchar(string texto)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(texto);
            byte[] retorno = new byte[bytes.Length + 1];
            retorno[0] = (byte)texto.Length;
            bytes.CopyTo(retorno, 1);
            return retorno;
        }

        public static byte[] BVarbyte(byte[] valor)
        {
            byte[] retorno = new byte[valor.Length + 1];
            retorno[0] = (byte)valor.Length;
            valor.CopyTo(retorno, 1);
            return retorno;
        }

        void ConLargo(byte token, byte[] contenido)
        {
            e.Write(token);
            e.Write((ushort)contenido.Length);
            e.Write(contenido);
        }

        static byte[] Unir(params byte[][] partes)
        {
            MemoryStream retorno = new MemoryStream();
            foreach (byte[] parte in partes)
            {
                retorno.Write(parte, 0, parte.Length);
            }
            return retorno.ToArray();
        }

        public void EnvChange(byte tipo, byte[] nuevo, byte[] viejo)
        {
            ConLargo(0xE3, Unir(new byte[] { tipo }, nuevo, viejo));
        }

        public void IngresoCorrecto(string baseDeDatos)
        {
            EnvChange(1, BVarchar(baseDeDatos), BVarchar("master"));
            EnvChange(7, BVarbyte(colacion), new byte[] { 0 });
            ConLargo(0xAD, Unir(new byte[] { 1, 0x74, 0, 0, 4 }, BVarchar("ServidorSql"), new byte[] { 16, 0, 0, 0 }));
            Done(0xFD, 0, 0, 0);
        }

        public void Done(byte token, ushort estado, ushort comando, long cuenta)
        {
            e.Write(token);
            e.Write(estado);
            e.Write(comando);
            e.Write(cuenta);
        }

        public void Error(int numero, string mensaje, string procedimiento)
        {
            ConLargo(0xAA, Unir(BitConverter.GetBytes(numero), new byte[] { 1, (byte)(numero == 18456 ? 14 : 16) },
                BitConverter.GetBytes((ushort)mensaje.Length), Encoding.Unicode.GetBytes(mensaje),
                BVarchar("ServidorSql"), BVarchar(procedimiento), BitConverter.GetBytes(1)));
        }

        public void ResultadoRpc(List<string> salida, Dictionary<string, object> parametros, List<string> nombres)
        {
            e.Write((byte)0x79);
            e.Write(0);
            foreach (string nombre in salida)
            {
                e.Write((byte)0xAC);
                e.Write((ushort)nombres.IndexOf(nombre));
                e.Write(BVarchar(nombre));
                e.Write((byte)1);
                e.Write(0);
                e.Write((ushort)9);
                object valor = parametros[nombre];
                TipoInfo(TipoDe(valor));
                Valor(TipoDe(valor), valor);
            }
            Done(0xFE, 0, 0, 0);
        }

        public void Filas(string[] columnas, List<object[]> filas)
        {
            Type[] tipos = new Type[columnas.Length];
            for (int i = 0; i < columnas.Length; i++)
            {
                foreach (object[] fila in filas)
                {
                    if (fila[i] != null)
                    {
                        tipos[i] = tipos[i] == null || tipos[i] == TipoDe(fila[i]) ? TipoDe(fila[i]) : typeof(string);
                    }
                }
                tipos[i] = tipos[i] ?? typeof(string);
            }
            e.Write((byte)0x81);
            e.Write((ushort)columnas.Length);
            for (int i = 0; i < columnas.Length; i++)
            {
                e.Write(0);
                e.Write((ushort)9);
                TipoInfo(tipos[i]);
                e.Write(BVarchar(columnas[i]));
            }
            foreach (object[] fila in filas)
            {
                e.Write((byte)0xD1);
                for (int i = 0; i < columnas.Length; i++)
                {
                    Valor(tipos[i], fila[i]);
                }
            }
        }

        static Type TipoDe(object valor)
        {
            // Booleans, ints and nulls are all sent as 8-byte integers here, whereas SQL Server
            // sends each column or output parameter in its declared type, such as bit or int.
            if (valor is long || valor is int || valor is bool || valor == null) return typeof(long);
            if (valor is double) return typeof(double);
            if (valor is byte[]) return typeof(byte[]);
            return typeof(string);
        }

        void TipoInfo(Type tipo)
        {
            if (tipo == typeof(long)) e.Write(new byte[] { 0x26, 8 });
            else if (tipo == typeof(double)) e.Write(new byte[] { 0x6D, 8 });
            else if (tipo == typeof(byte[])) e.Write(new byte[] { 0xA5, 0xFF, 0xFF });
            else
            {
                e.Write(new byte[] { 0xE7, 0xFF, 0xFF });
                e.Write(colacion);
            }
        }

        void Valor(Type tipo, object valor)
        {
            if (tipo == typeof(long) || tipo == typeof(double))
            {
                e.Write((byte)(valor == null ? 0 : 8));
                if (valor != null && tipo == typeof(long)) e.Write(Convert.ToInt64(valor));
                else if (valor != null) e.Write(Convert.ToDouble(valor));
                return;
            }
            if (valor == null)
            {
                e.Write(ulong.MaxValue);
                return;
            }
            byte[] bytes = valor as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(valor, CultureInfo.InvariantCulture));
            e.Write((ulong)bytes.Length);
            if (bytes.Length > 0)
            {
                e.Write(bytes.Length);
                e.Write(bytes);
            }
            e.Write(0);
        }

        /// <summary>
        /// Lee TYPE_INFO y el valor de un parámetro de RPC.
        /// </summary>
        public static object LeerValor(BinaryReader l)
        {
            byte tipo = l.ReadByte();
            if (tipo == 0xE7 || tipo == 0xA5)
            {
                bool plp = l.ReadUInt16() == 0xFFFF;
                if (tipo == 0xE7) l.ReadBytes(5);
                MemoryStream bytes = new MemoryStream();
                if (plp)
                {
                    if (l.ReadUInt64() == ulong.MaxValue) return null;
                    for (int parte = l.ReadInt32(); parte > 0; parte = l.ReadInt32())
                    {
                        bytes.Write(l.ReadBytes(parte));
                    }
                }
                else
                {
                    ushort largoCorto = l.ReadUInt16();
                    if (largoCorto == 0xFFFF) return null;
                    bytes.Write(l.ReadBytes(largoCorto));
                }
                return tipo == 0xE7 ? Encoding.Unicode.GetString(bytes.ToArray()) : bytes.ToArray();
            }
            // In this stub a sql_variant parameter is read and dropped, so it becomes null,
            // whereas SQL Server passes the actual value on to the procedure.
            if (tipo == 0x62)
            {
                l.ReadInt32();
                l.ReadBytes(l.ReadInt32());
                return null;
            }
            l.ReadByte();
            byte escala = 0;
            if (tipo == 0x6C || tipo == 0x6A)
            {
                l.ReadByte();
                escala = l.ReadByte();
            }
            int largo = l.ReadByte();
            if (largo == 0) return null;
            switch (tipo)
            {
                case 0x26:
                    return largo == 1 ? l.ReadByte() : largo == 2 ? l.ReadInt16() : largo == 4 ? l.ReadInt32() : l.ReadInt64();
                case 0x68:
                    return l.ReadByte() != 0;
                case 0x6D:
                    return largo == 4 ? l.ReadSingle() : l.ReadDouble();
                case 0x6C:
                case 0x6A:
                    bool negativo = l.ReadByte() == 0;
                    byte[] magnitud = new byte[16];
                    l.ReadBytes(largo - 1).CopyTo(magnitud, 0);
                    // Decimal and numeric parameters are turned into double here, so they can lose
                    // precision, whereas SQL Server keeps them as exact decimals.
                    return (double)new decimal(BitConverter.ToInt32(magnitud, 0), BitConverter.ToInt32(magnitud, 4), BitConverter.ToInt32(magnitud, 8), negativo, escala);
                case 0x6F:
                    int dias = l.ReadInt32();
                    return new DateTime(1900, 1, 1).AddDays(dias).AddTicks(l.ReadUInt32() * 100000L / 3);
                case 0x24:
                    return new Guid(l.ReadBytes(16));
            }
            // Parameter types not handled above throw in this stub, whereas SQL Server accepts
            // types such as date and time.
            throw new NotSupportedException("Tipo TDS no soportado: " + tipo);
        }
    }
}
