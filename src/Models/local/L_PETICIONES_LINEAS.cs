/*
 * One requested cantidad linking a header and a product; idPeticion and idProducto are long, like
 * the keys on those two types.
 */
namespace CaldaVel.Models.local
{
    public partial class L_PETICIONES_LINEAS
    {
        public long idPeticion { get; set; }
        public long idProducto { get; set; }
        public long cantidad { get; set; }
    
        public virtual L_PETICIONES_CABECERA L_PETICIONES_CABECERA { get; set; }
        public virtual L_PETICIONES_PRODUCTOS L_PETICIONES_PRODUCTOS { get; set; }
    }
}
