/*
 * Row pairing a user string with a nullable toast_date.
 */
namespace CaldaVel.Models.prod
{
    using System;
    
    public partial class C_COFAWIN_TOASTS_USER_DATE
    {
        public string user { get; set; }
        public Nullable<System.DateTime> toast_date { get; set; }
    }
}
