/*
 * Turns locally stored query records into rows of display strings for a history list. Each
 * constructor maps one record type: it formats dates as text, turns flags into "Sí" or "No" and
 * cuts long texts with Tools.ToShort. getListHistoryClass opens a local context, picks the table
 * by the type number, sorts newest first and maps every row. A failure is logged and gives an
 * empty list.
 */
using CaldaVel.Models.local;
using CaldaVel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CaldaVel.Utils
{
    public class HistoryClass
    {
        public string fecha { get; set; }
        public string consulta { get; set; }
        public string enviado { get; set; }
        public string nombre { get; set; }
        public string sip { get; set; }
        public string codigoProducto { get; set; }
        public string comprobadaDispensacion { get; set; }
        public string fechaHoraDispensacion { get; set; }
        public string shortNombre { get; set; }
        public string shortConsulta { get; set; }
        public string shortSIP { get; set; }

        public HistoryClass()
        {

        }

        /// <summary>
        /// Maps a doubts record, so sip, shortSIP and the dispensing fields stay null.
        /// Tools.ToShort caps the short texts at 57 and 16 characters.
        /// </summary>
        public HistoryClass(L_CONSULTAS_DUDAS data)
        {
            this.fecha = data.fecha.ToString("dd/MM/yyyy HH:mm:ss");
            this.consulta = data.consulta;
            // Any isSended value other than true gives "No".
            this.enviado = (data.isSended == true) ? "Sí" : "No";
            this.nombre = data.nombre;
            this.shortConsulta = Tools.ToShort(data.consulta, 57);
            this.shortNombre = Tools.ToShort(data.nombre, 16);
        }

        /// <summary>
        /// Maps a dispensing record, so nombre and shortNombre stay null.
        /// </summary>
        public HistoryClass(L_CONSULTAS_DISPENSACION data)
        {
            this.fecha = data.fecha.ToString("dd/MM/yyyy HH:mm:ss");
            this.consulta = data.consulta;
            this.enviado = (data.isSended == true)
                               ? "Sí"
                               : "No";
            this.shortConsulta = Tools.ToShort(data.consulta, 57);
            this.shortSIP = Tools.ToShort(data.sip, 16);
            this.codigoProducto = data.codigoProducto;
            this.comprobadaDispensacion = data.comprobadaDispensacion ? "Sí" : "No";
            // A missing dispensing time gives an empty string.
            this.fechaHoraDispensacion = data.fechaHoraDispensacion != null ? data.fechaHoraDispensacion.Value.ToString("dd/MM/yyyy HH:mm") : string.Empty;
            this.sip = data.sip;
        }

        /// <summary>
        /// Type 13 returns every dispensing record. Any other value returns the doubts records
        /// whose tipoConsulta equals it.
        /// </summary>
        public static List<HistoryClass> getListHistoryClass(int tipo)
        {
            using Models.local.COFALOCALEntities dbl = new Models.local.COFALOCALEntities();
            List<HistoryClass> aux = new List<HistoryClass>();
            try
            {
                if (tipo.Equals(13))
                {
                    // ToList runs the query first, so the sort and the constructor calls happen in
                    // memory.
                    aux = dbl.L_CONSULTAS_DISPENSACION.ToList()
                    .OrderByDescending(t => t.fecha)
                    .Select(w => new HistoryClass(w)).ToList();
                    return aux;
                }

                aux = dbl.L_CONSULTAS_DUDAS
                         .Where(x => x.tipoConsulta == tipo).ToList()
                         .OrderByDescending(t => t.fecha)
                         .Select(w => new HistoryClass(w)).ToList();
            }
            catch (Exception e)
            {
                // aux is only replaced once the whole chain finishes, so an exception leaves the
                // empty list.
                Logger.Log(e, "");
            }
            return aux;
        }
    }

}
