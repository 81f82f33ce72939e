/*
 * Field-only structs; db adds each ParametroSP with a non-empty Valor as a command parameter.
 */
namespace IxroNia.Fw.Datos
{
    public struct CampoClave
    {
        public string Nombre;
        public string Valor;
        public bool EsCorrelativo;
    }

    public struct ParametroSP
    {
        public string Nombre;
        public string Valor;
    }
}
