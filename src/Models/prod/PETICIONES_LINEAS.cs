/*
 * Row carrying a cantidad for one header and one product, with int ids where L_PETICIONES_LINEAS
 * uses long.
 */
namespace CaldaVel.Models.prod
{
    public partial class PETICIONES_LINEAS
    {
        public int idPeticion { get; set; }
        public int idProducto { get; set; }
        public int cantidad { get; set; }
    
        public virtual PETICIONES_CABECERA PETICIONES_CABECERA { get; set; }
        public virtual PETICIONES_PRODUCTOS PETICIONES_PRODUCTOS { get; set; }
    }
}
