/*
 * Price-change entity whose change date is required while the new price may be null.
 */
namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class PRODUCTOS_CAMBIOS_PRECIO
    {
        public string codProducto { get; set; }
        public Nullable<decimal> cambiosPrecioPVPIva { get; set; }
        public System.DateTime cambiosPrecioFechaCambio { get; set; }
    }
}
