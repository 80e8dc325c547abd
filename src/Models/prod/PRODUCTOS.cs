/*
 * Product entity in the prod database with descriptive strings, nullable decimal prices, dates, a
 * cambios string and a CATEGORIAS_PRODUCTOS navigation property.
 */
namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class PRODUCTOS
    {
        public int idProducto { get; set; }
        public string nombre { get; set; }
        /// <summary>
        /// idCategoria is nullable, so a product can have no category id at all.
        /// </summary>
        public Nullable<int> idCategoria { get; set; }
        public string codpresfarma { get; set; }
        public string descripcionpf { get; set; }
        public string codesp { get; set; }
        public string descripcionprod { get; set; }
        public string descripcion2 { get; set; }
        /// <summary>
        /// Prices are decimal here but double in C_COFAWIN and C_COFAWIN_VARS, so values copied
        /// from those rows need an explicit cast, which throws OverflowException on NaN or
        /// infinity.
        /// </summary>
        public Nullable<decimal> preciofacturacion { get; set; }
        public Nullable<System.DateTime> fecha_preciofacturacion { get; set; }
        public Nullable<decimal> precioreferencia { get; set; }
        public Nullable<decimal> pvpiva { get; set; }
        public Nullable<decimal> preciomenoroficial { get; set; }
        public Nullable<decimal> preciomenorajustado { get; set; }
        public Nullable<decimal> preciobajo { get; set; }
        public string situacion { get; set; }
        public string distribucioncomercial { get; set; }
        public string desc_pfarma { get; set; }
        public string descripcion { get; set; }
        public Nullable<decimal> preciomaximofinanciacion { get; set; }
        public string financiacion { get; set; }
        public string aportacion { get; set; }
        public string visado { get; set; }
        public string caducidadendias { get; set; }
        public string formafarmaceutica { get; set; }
        public string viaadministracion { get; set; }
        public string materiaprima { get; set; }
        public string excipiente { get; set; }
        public Nullable<int> cantidadunitaria { get; set; }
        public string unidadcantidad { get; set; }
        public Nullable<decimal> cambiosPrecioPVPIva { get; set; }
        public Nullable<System.DateTime> cambiosPrecioFechaCambio { get; set; }
        /// <summary>
        /// problemasSuministroFechaInicio and problemasSuministroFechaFin are independent nullable
        /// dates, so one can be set without the other, and nothing here keeps the end after the
        /// start.
        /// </summary>
        public Nullable<System.DateTime> problemasSuministroFechaInicio { get; set; }
        public Nullable<System.DateTime> problemasSuministroFechaFin { get; set; }
        public string problemasSuministroObservaciones { get; set; }
        public string faltasCismed { get; set; }
        public string noSustituible { get; set; }
        public string cambios { get; set; }
    
        /// <summary>
        /// Virtual, so Entity Framework can lazy-load it through a proxy; otherwise it stays null
        /// until loaded or set.
        /// </summary>
        public virtual CATEGORIAS_PRODUCTOS CATEGORIAS_PRODUCTOS { get; set; }
    }
}
