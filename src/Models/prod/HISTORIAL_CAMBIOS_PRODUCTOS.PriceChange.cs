/*
 * One history entry for an idProducto, with an optional idTipoCambio, nullable double
 * precioAnterior and precioNuevo, and masInfo text.
 */
namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class HISTORIAL_CAMBIOS_PRODUCTOS
    {
        public int idHistorialCambio { get; set; }
        public int idProducto { get; set; }
        public Nullable<int> idTipoCambio { get; set; }
        public Nullable<double> precioAnterior { get; set; }
        public Nullable<double> precioNuevo { get; set; }
        public string masInfo { get; set; }
    }
}
