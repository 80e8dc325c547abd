/*
 * Question-and-answer row with optional orden, type and category ids.
 */
namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class PREGUNTAS_FRECUENTES
    {
        public int idPreguntaFrecuente { get; set; }
        public string pregunta { get; set; }
        public string respuesta { get; set; }
        public Nullable<int> orden { get; set; }
        public Nullable<int> idTipoPregunta { get; set; }
        public Nullable<int> idCategoria { get; set; }
        /// <summary>
        /// softDelete can be null, so a filter of softDelete != true keeps null rows while
        /// softDelete == false drops them.
        /// </summary>
        public Nullable<bool> softDelete { get; set; }
    }
}
