/*
 * Builds display rows for every locally stored request header, newest first by request date. The
 * constructor formats the date with the default ToString, turns isSended into "Sí" or "No" and
 * joins the Navision contact and the request id into sidPeticion. On any error the exception is
 * logged and the list stays empty.
 */
using CaldaVel.Models.local;
using CaldaVel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaldaVel.Utils
{
    public class HistoryClassPeticiones
    {
        public string fecha { get; set; }
        public string enviado { get; set; }
        public string almacen { get; set; }
        public string sidPeticion { get; set; }
        public int idPeticion { get; set; }


        public HistoryClassPeticiones()
        {

        }

        public HistoryClassPeticiones(L_PETICIONES_CABECERA data)
        {
            this.fecha = data.fechaPeticion.ToString();
            this.enviado = (data.isSended == true) ? "Sí" : "No";
            // Contact 1234 and request 56 give "1234_56".
            this.sidPeticion = data.contacto_Navision.ToString() + "_" + data.idPeticion.ToString();
            this.almacen = data.almacen;
        }

        public static List<HistoryClassPeticiones> getListHistoryClassPeticiones()
        {
            using Models.local.COFALOCALEntities dbl = new Models.local.COFALOCALEntities();
            List<HistoryClassPeticiones> aux = new List<HistoryClassPeticiones>();
            try
            {
                aux = dbl.L_PETICIONES_CABECERA.ToList()
                         .OrderByDescending(t => t.fechaPeticion)
                         .Select(x => new HistoryClassPeticiones(x)).ToList();
            }
            catch (Exception e)
            {
                // aux is assigned only after the whole chain completes, so a failure returns the
                // empty list.
                Logger.Log(e, "");
            }
            return aux;
        }
    }
}
