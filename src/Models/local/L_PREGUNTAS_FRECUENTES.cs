/*
 * Local question-and-answer row; orden is nullable, so a row can have no position at all.
 */
namespace CaldaVel.Models.local
{
    using System;
    
    public partial class L_PREGUNTAS_FRECUENTES
    {
        public long idPreguntaFrecuente { get; set; }
        public string pregunta { get; set; }
        public string respuesta { get; set; }
        public Nullable<long> orden { get; set; }
    }
}
