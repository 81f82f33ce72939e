using System.Collections.Generic;

namespace IxroNia.Fw.Datos
{
    public class ColeccionParametros : Dictionary<string, object>
    {
        public ColeccionParametros()
        {
            
        }

        public ColeccionParametros(string nombreParametro1, object valorParametro1)
            : this()
        {
            // Goes through Add rather than the indexer, so a null name throws
            // ArgumentNullException.
            this.Add(nombreParametro1, valorParametro1);
        }

        public ColeccionParametros(string nombreParametro1, object valorParametro1, string nombreParametro2, object valorParametro2)
            : this()
        {
            // If both names are equal, the second Add throws and the constructor fails.
            this.Add(nombreParametro1, valorParametro1);
            this.Add(nombreParametro2, valorParametro2);
        }

        /// <summary>
        /// Agrega los valores pasados como parámetros a una collección nueva y retorna a la misma.
        /// </summary>
        /// <param name="nombreParametro1">Nombre del parámetro.</param>
        /// <param name="valorParametro1">Valor del parámetro.</param>
        /// <returns>Retorna una collection nueva en cada llamada.</returns>
        public static ColeccionParametros ParametrosSimples(string nombreParametro1, object valorParametro1)
        {
            // Always returns a new collection, so callers can modify it without affecting other
            // calls.
            return new ColeccionParametros(nombreParametro1, valorParametro1);
        }

        /// <summary>
        /// Agrega los valores pasados como parámetros a una collección nueva y retorna a la misma.
        /// </summary>
        /// <param name="nombreParametro1">Nombre del parámetro 1.</param>
        /// <param name="valorParametro1">Valor del parámetro 1.</param>
        /// <param name="nombreParametro2">Nombre del parámetro 2.</param>
        /// <param name="valorParametro2">Valor del parámetro 2.</param>
        /// <returns>Retorna una collection nueva en cada llamada.</returns>
        public static ColeccionParametros ParametrosSimples(string nombreParametro1, object valorParametro1, string nombreParametro2, object valorParametro2)
        {
            return new ColeccionParametros(nombreParametro1, valorParametro1, nombreParametro2, valorParametro2);
        }

        /// <summary>
        /// Agrefa los valores pasados como parámetro a una colección nueva y retorna a la misma.
        /// </summary>
        public static ColeccionParametros ParametrosSimples(string nombreParametro1, object valorParametro1, string nombreParametro2, object valorParametro2, string nombreParametro3, object valorParametro3)
        {
            // Built inline instead of through a constructor. The rules are the same: a repeated
            // name throws and no collection is returned.
            ColeccionParametros coleccion = new ColeccionParametros();
            coleccion.Add(nombreParametro1, valorParametro1);
            coleccion.Add(nombreParametro2, valorParametro2);
            coleccion.Add(nombreParametro3, valorParametro3);
            return coleccion;
        }
    }
}
