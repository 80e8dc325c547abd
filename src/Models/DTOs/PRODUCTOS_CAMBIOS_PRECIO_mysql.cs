/*
 * Price-change row with a product code, an optional price and a required change date, the same
 * three properties as the prod PRODUCTOS_CAMBIOS_PRECIO entity.
 */
using System;

namespace CaldaVel.Models.DTOs
{
    public class PRODUCTOS_CAMBIOS_PRECIO_mysql
    {
        public string codProducto { get; set; }
        public Nullable<decimal> cambiosPrecioPVPIva { get; set; }
        public System.DateTime cambiosPrecioFechaCambio { get; set; }

        public PRODUCTOS_CAMBIOS_PRECIO_mysql(string codProducto_, Nullable<decimal> cambiosPrecioPVPIva_, DateTime cambiosPrecioFechaCambio_)
        {
            codProducto = codProducto_;
            cambiosPrecioPVPIva = cambiosPrecioPVPIva_;
            cambiosPrecioFechaCambio = cambiosPrecioFechaCambio_;
        }

        /// <summary>
        /// Leaves cambiosPrecioFechaCambio at DateTime.MinValue, since that property is not
        /// nullable.
        /// </summary>
        public PRODUCTOS_CAMBIOS_PRECIO_mysql() { }
    }
}
