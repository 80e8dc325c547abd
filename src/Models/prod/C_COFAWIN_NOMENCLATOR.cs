/*
 * Flat product listing row in which every value, including prices and flags, is held as a string.
 */
namespace CaldaVel.Models.prod {
    public partial class C_COFAWIN_NOMENCLATOR
    {
        public int Id { get; set; }
        public string Categoria { get; set; }
        public string CodigoPF { get; set; }
        public string Descripcion { get; set; }
        public string PF { get; set; }
        public string CodigoNacional { get; set; }
        public string NombreComercial { get; set; }
        public string Cambio { get; set; }
        /// <summary>
        /// PrecioFacturacion and NuevoPrecio are text, so they must be parsed before any arithmetic
        /// or numeric comparison.
        /// </summary>
        public string PrecioFacturacion { get; set; }
        public string NuevoPrecio { get; set; }
        public string Situacion { get; set; }
        public string NoSustituible { get; set; }
        public string ProblemasSuministro { get; set; }
        public string FaltaSegunCismed { get; set; }
        public string MasInfo { get; set; }
    }
}
