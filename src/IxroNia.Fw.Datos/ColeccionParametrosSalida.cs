/*
 * A list of ItemParametroSalida entries that also keeps one shared static instance.
 */
using System.Collections.Generic;

namespace IxroNia.Fw.Datos
{
    public class ColeccionParametrosSalida : List<ItemParametroSalida>
    {
        static ColeccionParametrosSalida coleccionUnica = new ColeccionParametrosSalida();
    }
}
