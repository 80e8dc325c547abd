/*
 * Join row pairing a notification id with an email type id, with navigation back to its
 * notification.
 */
namespace CaldaVel.Models.prod {
    public class MAIL_NOTIFICACIONES_TIPOS_EMAIL
    {
        public int idNotificacion { get; set; }
        public int idTipoEmail { get; set; }
    
        public virtual MAIL_NOTIFICACIONES MAIL_NOTIFICACIONES { get; set; }
    }
}
