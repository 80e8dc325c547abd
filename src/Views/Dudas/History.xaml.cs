/*
 * Lists HistoryClass entries of type Constants.TipoDudaIncidencia in a grid and opens a dialog
 * with the details of a clicked row, sized from the length and line breaks of its query text.
 */
using CaldaVel.Utils;
using System;
using System.Windows.Controls;

namespace CaldaVel.Views.Dudas
{
    /// <summary>
    /// Lógica de interacción para History.xaml
    /// </summary>
    public partial class History : UserControl
    {
        public double myHeight { get; set; }

        public History()
        {
            InitializeComponent();

            // The checks short-circuit from left to right, so DudasUpdatedToYes runs only when all
            // three return true, and the later checks are skipped once one fails.
            if (Tools.DoUpdateDudas() && Tools.OKConnection() && Tools.ConsultasSync())
            {
                Tools.DudasUpdatedToYes();
            }

            this.myHeight = Tools.getTotalHeight() - Constants.semiOpenHeight;

            this.ScrollV.Height = this.myHeight - Constants.DifScrollV;
            this.Grid.Height = this.myHeight - Constants.DifGrid;
            ListToDatagrid(HistoryClass.getListHistoryClass(Constants.TipoDudaIncidencia));
        }





        public void ListToDatagrid(System.Collections.Generic.List<HistoryClass> myList)
        {
            myDataGrid.DataContext = myList;
        }

        private void myDataGrid_MouseClick(object sender, EventArgs e)
        {
            if (myDataGrid.SelectedItem == null) { return; }
            HistoryClass thisRow = (HistoryClass)myDataGrid.SelectedItem;
            ShowQuestionDialog dialogo = new ShowQuestionDialog()
            {
                txConsulta = { Text = thisRow.consulta },
                txEnviada = { Text = thisRow.enviado },
                txFecha = { Text = thisRow.fecha },
                txNombre = { Text = thisRow.nombre },
            };
            int saltos = 0;
            foreach (char c in thisRow.consulta)
            {
                if (c == '\n') { saltos++; }
            }
            // One 20-unit block is used for each started 110 characters. A 250-character query
            // gives 250/110 + 1 = 3 blocks, which is 60 units. The scroll area stops growing at
            // 400, which is reached from 2090 characters.
            int mul = thisRow.consulta.Length / 110 + 1;
            int espacios = mul * 20;
            dialogo.scConsulta.Height = espacios > 400 ? 400 : espacios;
            // The text box adds 5 per line break on top of that. The same query with 3 breaks gets
            // 75, and the text box can grow past the 400 cap of the scroll area.
            dialogo.txConsulta.Height = espacios + (saltos * 5);
            dialogo.Topmost = true;
            dialogo.Activate();
            dialogo.Show();
        }
    }
}
