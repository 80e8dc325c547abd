/*
 * Fills two panels from the TEXTOS table: paired title and description lines for the nomenclator
 * fields, and a legend built from HTML-formatted entries. All rows whose variable starts with
 * NOMENCLATOR_ are read in one query. Titles are matched to descriptions by the suffix of their
 * key. Each legend entry is split into a heading and a body, with HTML tags removed and paragraph
 * ends turned into line breaks. TextAfterFirst counts those paragraphs so the body block gets a
 * matching fixed height.
 */
using CaldaVel.Models.prod;
using CaldaVel.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace CaldaVel.Views.Nomenclator
{
    /// <summary>
    /// Lógica de interacción para Observation.xaml
    /// </summary>
    public partial class Observation : UserControl
    {
        /*
         * Pantalla de observaciones y explicaciones de los datos del nomenclator.
         */


        public Observation()
        {
            InitializeComponent();
            InitializeCards();

        }

        public bool hasFarm = false;

        private void InitializeCards()
        {
            try
            {
                System.Collections.Generic.List<TEXTOS> Textos;
                // The context is disposed after ToList, so all later filtering runs on the list in
                // memory.
                using (var db = new syvodex_web_prodEntities())
                {
                    Textos = db.TEXTOS.Where(x => x.variable.StartsWith("NOMENCLATOR_")).ToList();
                }
                var Textos_Titulos = Textos.Where(x => x.variable.StartsWith("NOMENCLATOR_TIT_")).ToList();
                var Textos_Descripcion = Textos.Where(x => x.variable.StartsWith("NOMENCLATOR_DESC_")).ToList();
                if (Textos_Titulos.Count > 0)
                {
                    foreach (var item in Textos_Titulos)
                    {
                        // Substring(15) drops "NOMENCLATOR_TIT" and keeps the underscore, so
                        // NOMENCLATOR_TIT_AB pairs with the first description ending in "_AB",
                        // such as NOMENCLATOR_DESC_AB. A title without a matching description adds
                        // nothing.
                        var Desc = Textos_Descripcion.Find(x => (x.variable.EndsWith(item.variable.Substring(15))));
                        if (Desc != null)
                        {
                            TextBlock tbTitulo = new TextBlock();
                            tbTitulo.Name = "tbTit_" + item.variable;
                            tbTitulo.TextAlignment = TextAlignment.Left;
                            tbTitulo.Margin = new Thickness(1, 1, 1, 1);
                            tbTitulo.Padding = new Thickness(1, 1, 1, 1);
                            tbTitulo.FontSize = 11;
                            tbTitulo.Height = 17;
                            tbTitulo.Width = 850;
                            tbTitulo.Foreground = Brushes.Black;
                            tbTitulo.FontWeight = FontWeights.Bold;
                            tbTitulo.Text = item.valor;
                            TextBlock tbDescripcion = new TextBlock();
                            tbDescripcion.Name = "tbDesc_" + Desc.variable;
                            tbDescripcion.TextAlignment = TextAlignment.Left;
                            tbDescripcion.Margin = new Thickness(1, 1, 1, 1);
                            tbDescripcion.Padding = new Thickness(1, 1, 1, 1);
                            tbDescripcion.FontSize = 10;
                            tbDescripcion.Height = 15;
                            tbDescripcion.Width = 850;
                            tbDescripcion.Foreground = Brushes.Black;
                            tbDescripcion.Text = Desc.valor;
                            // Each title line is followed directly by its own description in
                            // stackObservaciones.
                            stackObservaciones.Children.Add(tbTitulo);
                            stackObservaciones.Children.Add(tbDescripcion);
                        }
                    }
                }
                var Textos_Cuadro = Textos.Where(x => x.variable.StartsWith("NOMENCLATOR_CUADRO_")).ToList();
                if (Textos_Cuadro.Count > 0)
                {
                    foreach (var item in Textos_Cuadro)
                    {
                        // A failure on one legend entry skips only that entry. A failure outside
                        // this loop is caught by the outer catch, which ends the whole fill and
                        // keeps whatever was already added.
                        try
                        {
                            if (item.valor != null)
                            {
                                string pregunta = item.valor;
                                // The heading is the text between the first <h3> and the first
                                // </h3>; if either tag is missing, the whole value, HTML included,
                                // becomes the heading.
                                if (pregunta.Contains("<h3>") && pregunta.Contains("</h3>"))
                                {
                                    var indexOfH3Final = pregunta.IndexOf("</h3>");
                                    pregunta = pregunta.Substring(pregunta.IndexOf("<h3>") + 4, indexOfH3Final - pregunta.IndexOf("<h3>") - 4);
                                }
                                TextBlock tbTit = new TextBlock();
                                tbTit.Name = "tbLeyTit_" + item.variable;
                                tbTit.TextAlignment = TextAlignment.Left;
                                tbTit.Margin = new Thickness(1, 1, 1, 1);
                                tbTit.Padding = new Thickness(1, 1, 1, 1);
                                tbTit.FontSize = 11;
                                tbTit.Height = 17;
                                tbTit.Width = 850;
                                tbTit.Foreground = Brushes.Black;
                                tbTit.FontWeight = FontWeights.Bold;
                                tbTit.Text = pregunta;
                                stackLeyenda.Children.Add(tbTit);
                                string respuesta = item.valor;
                                if (respuesta.Contains("<h3>") && respuesta.Contains("</h3>"))
                                {
                                    var indexOfH3Final = respuesta.IndexOf("</h3>");
                                    // The body is everything after the first </h3>, or the whole
                                    // value when either tag is missing.
                                    respuesta = respuesta.Substring(indexOfH3Final + 5);
                                }
                                // Only these tags and whitespace characters are stripped. </p> is
                                // kept so it can be counted and then turned into a line break, and
                                // any other tags stay in the text.
                                respuesta = respuesta
                                    .Replace("<ul>", "")
                                    .Replace("<li>", "")
                                    .Replace("<p>", "")
                                    .Replace("</ul>", "")
                                    .Replace("</li>", "")
                                    .Replace("\r\n", "")
                                    .Replace("\n", "")
                                    .Replace("\t", "")
                                    .Replace("\r", "");
                                string textoPendiente = respuesta;
                                int numLineas = 0;
                                // Counts the segments that end at </p>: "a</p>b</p>" gives "b</p>"
                                // and then "", so 2 lines and a height of 15 + 2·15 = 45. A body
                                // with no </p> counts 1, because TextAfterFirst returns null at
                                // once, and an empty body counts 0.
                                while (!String.IsNullOrEmpty(textoPendiente))
                                {
                                    textoPendiente = TextAfterFirst(textoPendiente, "</p>");
                                    numLineas++;
                                }
                                respuesta = respuesta.Replace("</p>", "\n");
                                TextBlock tbDesc = new TextBlock();
                                tbDesc.Name = "tbLeyDesc_" + item.variable;
                                tbDesc.TextAlignment = TextAlignment.Left;
                                tbDesc.Margin = new Thickness(1, 1, 1, 1);
                                tbDesc.Padding = new Thickness(1, 1, 1, 1);
                                tbDesc.FontSize = 10;
                                tbDesc.Height = 15 + (numLineas * 15);
                                tbDesc.Width = 850;
                                tbDesc.Foreground = Brushes.Black;
                                tbDesc.Text = respuesta;
                                stackLeyenda.Children.Add(tbDesc);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the part of value after the first occurrence of looking. It returns an empty
        /// string when looking ends value, and null when either argument is null or empty or when
        /// looking is not found.
        /// </summary>
        public string TextAfterFirst(string value, string looking)
        {
            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(looking) && value.Contains(looking))
            {
                return value.Substring(value.IndexOf(looking) + looking.Length);
            }

            return null;
        }
    }
}
