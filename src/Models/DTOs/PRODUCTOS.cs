/*
 * Flat product record with the same columns and types as the prod PRODUCTOS entity, minus its
 * cambios column and its CATEGORIAS_PRODUCTOS navigation property, plus extra text fields for
 * display. Nothing here loads or saves data: a caller copies values in, and every nullable price
 * or date stays null unless set.
 */
using System;

namespace CaldaVel.Models.DTOs
{
    public class PRODUCTOS
    {
            public int idProducto { get; set; }
            public string nombre { get; set; }
            public Nullable<int> idCategoria { get; set; }
            /// <summary>
            /// pfcheck has no counterpart on the prod PRODUCTOS entity, so copying between the two
            /// leaves it null unless set by hand.
            /// </summary>
            public string codpresfarma { get; set; }
            public string descripcionpf { get; set; }
            public string pfcheck { get; set; }
            public string codesp { get; set; }
            public string descripcionprod { get; set; }
            public string descripcion2 { get; set; }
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
            public Nullable<System.DateTime> problemasSuministroFechaInicio { get; set; }
            public Nullable<System.DateTime> problemasSuministroFechaFin { get; set; }
            public string problemasSuministroObservaciones { get; set; }
            public string faltasCismed { get; set; }
            public string noSustituible { get; set; }
            /// <summary>
            /// categoriaProductoName holds category text directly instead of a navigation object;
            /// the constructor starts it as an empty string, so it is never null on a new instance.
            /// </summary>
            public string categoriaProductoName { get; set; }
            /// <summary>
            /// These five fields are strings, while the precioAnterior and precioNuevo columns of
            /// HISTORIAL_CAMBIOS_PRODUCTOS are nullable doubles, so values must be formatted into
            /// text, and culture-dependent formatting (12,5 versus 12.5) carries straight into
            /// them.
            /// </summary>
            public string precioAnterior { get; set; }
            public string fechaPenultimoCambioPrecio { get; set; }
            public string precioNuevo { get; set; }
            public string fechaNuevoCambioPrecio { get; set; }
            public string masInfo { get; set; }
            public PRODUCTOS()
        {
            categoriaProductoName = string.Empty;
        }

    }
}
