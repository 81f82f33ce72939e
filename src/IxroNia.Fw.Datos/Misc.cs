using System;
using System.Configuration;

namespace IxroNia.Fw.Datos
{
    public static class Misc
    {
        /// <summary>
        /// Returns the connection string inside the "connectionStrings" XML block that has the nameparameter to the one pass
        /// as the first parameter.
        /// </summary>
        /// <param name="pName">the name parameter in the "connectionStrings" XMl block to search for</param> 
        public static string connectionStrings(string pName)
        {
            // Throws NullReferenceException when no connection string has that name, because the
            // indexer then returns null.
            return ConfigurationManager.ConnectionStrings[pName].ToString();
        }

        /// <summary>
        /// Valida que un string sea un GUID
        /// </summary>
        /// <param name="parametro">String a validar</param>
        /// <returns>True si la cadena es un GUID</returns>
        public static bool esGUID(string parametro)
        {
            // Accepts any format Guid.TryParse accepts, with or without hyphens or braces. Null or
            // empty text gives false.
            return Guid.TryParse(parametro, out _);
        }
    }
}
