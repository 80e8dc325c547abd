/*
 * Row storing valor text under a variable name, with descripcion and tipoContenido text.
 */
namespace CaldaVel.Models.prod
{
    public partial class TEXTOS
    {
        public int idTexto { get; set; }
        public string variable { get; set; }
        public string valor { get; set; }
        public string descripcion { get; set; }
        public string tipoContenido { get; set; }
    }
}
