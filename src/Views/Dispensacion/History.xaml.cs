/*
 * Loads the dispensation history into a data grid, after first syncing dispensations when an
 * update is due and the connection works. The scroll viewer and the grid are sized from the total
 * window height minus fixed offsets. Clicking a row opens a topmost dialog that shows that row's
 * fields.
 */
using CaldaVel.Utils;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace CaldaVel.Views.Dispensacion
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

            // The checks short-circuit left to right, so the connection test and the sync run only
            // when an update is due, and the updated flag is set only when the sync also returns
            // true.
            if (Tools.DoUpdateDispensacion() && Tools.OKConnection() && Tools.DispensacionesSync())
            {
                Tools.DispensacionesUpdatedToYes();
            }

            // Available height is the total height minus the semi-open offset; each inner panel
            // then subtracts its own margin constant from that.
            myHeight = Tools.getTotalHeight() - Constants.semiOpenHeight;
            this.ScrollV.Height = myHeight - Constants.DifScrollV;
            this.Grid.Height = myHeight - Constants.DifGrid;
            
            // The grid is filled once at construction; it is not reloaded until a new History is
            // created.
            ListToDatagrid(HistoryClass.getListHistoryClass(13));
        }

        public void ListToDatagrid(List<HistoryClass> myList)
        {
            this.myDataGrid.DataContext = myList;
        }

        private void myDataGrid_MouseClick(object sender, MouseButtonEventArgs e)
        {
            // Clicks that land outside any row leave SelectedItem null and are ignored.
            if (this.myDataGrid.SelectedItem == null) return;
         
            HistoryClass thisRow = (HistoryClass)this.myDataGrid.SelectedItem;
            ShowQuestionDialog dialogo = new ShowQuestionDialog
            {
                txConsulta = { Text = thisRow.consulta },
                txEnviada = { Text = thisRow.enviado },
                txFecha = { Text = thisRow.fecha },
                txDisp = { Text = thisRow.comprobadaDispensacion },
                txFechaDisp = { Text = thisRow.fechaHoraDispensacion },
                txSIP = { Text = thisRow.sip },
                txCodigos = { Text = thisRow.codigoProducto },
                Topmost = true,
            };
            dialogo.Activate();
            // Show is non-modal, so every click on a row opens another independent dialog.
            dialogo.Show();
        }
    }
}
