/*
 * Turns one product, its dated price changes and its change-history entries into a grid row of
 * preformatted strings and flags. All the work happens in the constructor. It picks the current
 * billing price, a previous price and an upcoming price from the price-change list, treating index
 * 0 as the latest change and index 1 as the one before it. It then copies the product's matching
 * history entry. Dates are formatted as dd/MM/yyyy and missing values become empty strings.
 */
using CaldaVel.Models.DTOs;
using CaldaVel.Models.prod;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaldaVel.DTO
{
    /// <summary>
    /// One row per product; only the constructor computes values, and the public setters let
    /// callers change them afterwards.
    /// </summary>
    public class NomenclatorTableDTO
    {

        public NomenclatorTableDTO(Models.DTOs.PRODUCTOS item, 
                                    string categoria,
                                    List<HISTORIAL_CAMBIOS_PRODUCTOS> Cambios_este_item,
                                    List<Models.prod.PRODUCTOS_CAMBIOS_PRECIO> Cambios_precio_este_item = null)
        {            
            this.Producto = item;                       

            //info precios 
            DateTime today = DateTime.Now;
            // Fallback date, the first day of the current month, used for the last-update column
            // when the product has no billing-price date.
            DateTime fechaDefecto = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            DateTime fechaUltimaAct = item.fecha_preciofacturacion.HasValue ? item.fecha_preciofacturacion.Value : fechaDefecto;
            string fechaUltimaActString = fechaUltimaAct.ToString("dd/MM/yyyy");
            string precio = item.preciofacturacion.HasValue ? this.Producto.preciofacturacion.Value.ToString() : "";
            string colUltimoPrecio = "";
            string precioNuevo = "";
            DateTime colFechaCambioUltimoPrecio = fechaDefecto;
            string strFechaCambioUltimoPrecio = "";
            DateTime fechaNuevo = fechaDefecto;
            string strFechaNuevo = "";                    

            // A null or empty list leaves the last-price and new-price columns empty and
            // tipoNaranja false.
            if (Cambios_precio_este_item != null && Cambios_precio_este_item.Count > 0)
            {
                tipoNaranja = true;
                // A change dated after now is still pending: it fills the new-price columns, and
                // the entry behind it, if any, supplies the last price.
                if (today < Cambios_precio_este_item[0].cambiosPrecioFechaCambio)
                {
                    //mostrar último precio y precio nuevo
                    precioNuevo = Cambios_precio_este_item[0].cambiosPrecioPVPIva.HasValue ? Cambios_precio_este_item[0].cambiosPrecioPVPIva.Value.ToString() : "";

                    fechaNuevo = Cambios_precio_este_item[0].cambiosPrecioFechaCambio;
                    strFechaNuevo = fechaNuevo.ToString("dd/MM/yyyy");

                    if (Cambios_precio_este_item.Count > 1)
                    {
                        colUltimoPrecio = Cambios_precio_este_item[1].cambiosPrecioPVPIva.HasValue ? Cambios_precio_este_item[1].cambiosPrecioPVPIva.Value.ToString() : "";

                        colFechaCambioUltimoPrecio = Cambios_precio_este_item[1].cambiosPrecioFechaCambio;
                        strFechaCambioUltimoPrecio = colFechaCambioUltimoPrecio.ToString("dd/MM/yyyy");
                    }
                }
                else if (fechaUltimaAct > Cambios_precio_este_item[0].cambiosPrecioFechaCambio)
                {
                    colUltimoPrecio = item.preciofacturacion.HasValue ? item.preciofacturacion.ToString() : "";
                }
                else
                {
                    // Otherwise the latest change has already taken effect and is shown as the
                    // last price with its date.
                    colUltimoPrecio = Cambios_precio_este_item[0].cambiosPrecioPVPIva.HasValue ? 
                        Cambios_precio_este_item[0].cambiosPrecioPVPIva.ToString() : "";

                    colFechaCambioUltimoPrecio = Cambios_precio_este_item[0].cambiosPrecioFechaCambio;
                    strFechaCambioUltimoPrecio = colFechaCambioUltimoPrecio.ToString("dd/MM/yyyy");
                }
            }

            this.colPrecioFacturacion = precio;
            this.colUltimaFechaCambio = fechaUltimaActString;
            // Hides the last price when its text matches the current billing price; for example,
            // both being "10" gives an empty column.
            this.colUltimoPrecio = precio != colUltimoPrecio ? colUltimoPrecio : "";
            this.colPrecioNuevo = precioNuevo;
            this.colFechaNuevoCambio = strFechaNuevo;
            this.problemasSuministro = string.Empty;
            this.tipoRojo = false;
            this.colInfo = string.Empty;

            // The product's own history entry, if the list holds one.
            var historialProducto = Cambios_este_item != null ? Cambios_este_item.Where(x => x.codesp.Equals(item.codesp)).FirstOrDefault() : null;
            // Without a matching entry the row shows no change text, the default DateTime (year 1)
            // and not new.
            if (historialProducto != null)
            {
                this.cambio = historialProducto.cambios;
                this.fechaCambio = historialProducto.fecha;
                this.esNuevo = historialProducto.esnuevo;
            }
            else
            {
                this.cambio = string.Empty;
                this.fechaCambio = new DateTime();
                this.esNuevo = false;
            }

            // Replaces the empty value set above with the product's supply-problem observations.
            this.problemasSuministro = Producto.problemasSuministroObservaciones;
        }

        public Models.DTOs.PRODUCTOS Producto
        {
            get;
            set;
        }

        public string colPrecioFacturacion
        {
            get;
            set;
        }
        public string colUltimoPrecio
        {
            get;
            set;
        }
        public string colUltimaFechaCambio
        {
            get;
            set;
        }
        public string colPrecioNuevo
        {
            get;
            set;
        }
        public string colFechaNuevoCambio
        {
            get;
            set;
        }

        public string problemasSuministro { get; set; }

        public bool tipoNaranja
        {
            get;
            set;
        }
        public bool tipoRojo
        {
            get;
            set;
        }
        public string colInfo
        {
            get;
            set;
        }
        public string cambio
        {
            get;
            set;
        }
        public DateTime fechaCambio
        {
            get;
            set;
        }
        public bool esNuevo
        {
            get;
            set;
        }

        public string faltaCismed
        {
            get;
            set;
        }
    }
}
