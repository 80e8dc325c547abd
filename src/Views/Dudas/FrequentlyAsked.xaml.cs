/*
 * Shows the frequently asked questions in a data grid and opens a dialog with the question and
 * answer of a clicked row. The constructor sizes the grid from the window height and binds the
 * list that listaPreguntas reads from the production database. A click reads that list again
 * through thisResponse, so the dialog shows the stored text at click time, with HTML removed by
 * Tools.noHTML.
 */
using CaldaVel.Models.local;
using CaldaVel.Models.prod;
using CaldaVel.Utils;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaldaVel.Views.Dudas
{
    /// <summary>
    /// Lógica de interacción para FrequentlyAsked.xaml
    /// </summary>
    public partial class FrequentlyAsked : UserControl
    {
        public double myHeight { get; set; }

        public FrequentlyAsked()
        {
            InitializeComponent();
            // The control gets the total height minus the semi-open strip, and the grid gets a
            // further Constants.DifGrid less than that.
            this.myHeight = Tools.getTotalHeight() - Constants.semiOpenHeight;
            this.GridFAQ.Height = myHeight - Constants.DifGrid;
            ListToDatagrid(listaPreguntas());
        }

        private void myDataGrid_MouseClick(object sender, MouseButtonEventArgs e)
        {
            // SelectedItem is null when the click lands outside a row, so no dialog opens.
            if (myDataGrid.SelectedItem == null) { return; }
            classPreguntas thisRow = (classPreguntas)myDataGrid.SelectedItem;
            ShowDialog dialogo = new ShowDialog();
            // The answer is read again from the database by id; the clicked row is shown when that
            // id is no longer listed.
            classPreguntas result = thisResponse(thisRow.idPreguntaFrecuente) ?? thisRow;
            dialogo.txPregunta.Text = Tools.noHTML(result.pregunta);
            dialogo.txRespuesta.Text = Tools.noHTML(result.respuesta);
            dialogo.Topmost = true;
            dialogo.Activate();
            dialogo.Show();
        }

        public void ListToDatagrid(List<classPreguntas> myList)
        {
            myDataGrid.DataContext = myList;
        }

        public static int numPreguntas(List<classPreguntas> listaPreguntas)
        {
            return listaPreguntas.Count();
        }

        /// <summary>
        /// Rows come back in orden order, and rows whose softDelete is true are left out. Any
        /// exception is logged, and the empty list made before the query is returned, so callers
        /// get an empty grid rather than an error.
        /// </summary>
        public static List<classPreguntas> listaPreguntas()
        {
            List<classPreguntas> res = new List<classPreguntas>();
            try
            {
                using (var db = new syvodex_web_prodEntities())
                {
                    res = (from a in db.PREGUNTAS_FRECUENTES.OrderBy(a => a.orden) where a.softDelete != true select new classPreguntas { pregunta = a.pregunta, respuesta = a.respuesta, idPreguntaFrecuente = a.idPreguntaFrecuente }).ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "", true);
            }
            return res;
        }

        /// <summary>
        /// Reads L_PREGUNTAS_FRECUENTES from the local context in orden order, with no softDelete
        /// filter; a failure is logged and gives an empty list.
        /// </summary>
        public static List<classPreguntas> listaPreguntas_old()
        {
            COFALOCALEntities db = new COFALOCALEntities();
            List<classPreguntas> res = new List<classPreguntas>();
            try
            {
                res = (from a in db.L_PREGUNTAS_FRECUENTES.OrderBy(a => a.orden) select new classPreguntas { pregunta = a.pregunta, respuesta = a.respuesta, idPreguntaFrecuente = a.idPreguntaFrecuente }).ToList();
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "", true);
            }
            return res;
        }

        public class classPreguntas
        {
            public classPreguntas() { }
            public long idPreguntaFrecuente { get; set; }
            public string pregunta { get; set; }
            public string respuesta { get; set; }
        }

        /// <summary>
        /// Runs the full query again and returns the first row with this id, or null when none
        /// matches, which also happens when the query failed.
        /// </summary>
        public classPreguntas thisResponse(long idPreguntaFrecuente)
        {
            var res = listaPreguntas().FirstOrDefault(x => x.idPreguntaFrecuente.Equals(idPreguntaFrecuente));
            return res;
        }
    }
}
