/*
 * A mutable holder for one output parameter: its name, its value, its SQL Server type and a
 * length, each kept in a private field behind a plain get/set property.
 */
namespace IxroNia.Fw.Datos
{
    public class ItemParametroSalida
    {
        private string nombreParametro;

        public string NombreParametro
        {
            get { return nombreParametro; }
            set { nombreParametro = value; }
        }

        private object valorParametro;

        public object ValorParametro
        {
            get { return valorParametro; }
            set { valorParametro = value; }
        }

        private System.Data.SqlDbType tipoDatoSql;

        public System.Data.SqlDbType TipoDatoSql
        {
            get { return tipoDatoSql; }
            set { tipoDatoSql = value; }
        }

        private int longitud;

        public int Longitud
        {
            // No range check is made, so zero or negative values are stored as given.
            get { return longitud; }
            set { longitud = value; }
        }
    }
}
