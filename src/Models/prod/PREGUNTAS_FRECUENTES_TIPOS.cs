/*
 * Question type row keyed by idTipoPregunta, with nombre and introduccion text.
 */
namespace CaldaVel.Models.prod
{
    public partial class PREGUNTAS_FRECUENTES_TIPOS
    {
        public int idTipoPregunta { get; set; }
        public string nombre { get; set; }
        public string introduccion { get; set; }
    }
}
