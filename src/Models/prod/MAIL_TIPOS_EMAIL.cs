/*
 * Email type row; prioridad is a required short, while idPlantilla and idCuenta are optional ints
 * that read null when unset.
 */
namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class MAIL_TIPOS_EMAIL
    {
        public int idTipoEmail { get; set; }
        public string nombre { get; set; }
        public Nullable<int> idPlantilla { get; set; }
        public string asunto { get; set; }
        public short prioridad { get; set; }
        public Nullable<int> idCuenta { get; set; }
    }
}
