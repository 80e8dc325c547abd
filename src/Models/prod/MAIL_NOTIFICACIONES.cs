/*
 * Email notification address with an activo flag and its links to email types.
 */
namespace CaldaVel.Models.prod {
    using System.Collections.Generic;
    
    public class MAIL_NOTIFICACIONES
    {
        /// <summary>
        /// The constructor starts the link collection as an empty HashSet, so a new notification
        /// has a non-null set to fill.
        /// </summary>
        public MAIL_NOTIFICACIONES()
        {
            this.MAIL_NOTIFICACIONES_TIPOS_EMAIL = new HashSet<MAIL_NOTIFICACIONES_TIPOS_EMAIL>();
        }
    
        public int idNotificacion { get; set; }
        public string email { get; set; }
        public bool activo { get; set; }
    
        public virtual ICollection<MAIL_NOTIFICACIONES_TIPOS_EMAIL> MAIL_NOTIFICACIONES_TIPOS_EMAIL { get; set; }
    }
}
