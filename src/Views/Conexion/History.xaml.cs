/*
 * Shows the query history in a data grid sized to the window height, and opens a detail popup for
 * a clicked row. The constructor runs a guarded sync step, sizes the scroll area and grid, and
 * then binds the list returned for Constants.TipoNoConexion.
 */
using CaldaVel.Utils;
using FontAwesome.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using CaldaVel.Views.Dispensacion;

namespace CaldaVel.Views.Conexion
{
    public partial class History : UserControl
    {
        public double myHeight
        {
            get;
            set;
        }

        public History()
        {
            InitializeComponent();

            // The && chain short-circuits, so each call runs only if the one before it returned
            // true, and DudasUpdatedToYes runs only when all three do.
            if (Tools.DoUpdateDudas() && Tools.OKConnection() && Tools.ConsultasSync())
                Tools.DudasUpdatedToYes();

            this.myHeight = Tools.getTotalHeight() - Constants.semiOpenHeight;

            this.ScrollV.Height = this.myHeight - Constants.DifScrollV;
            this.Grid.Height = this.myHeight - Constants.DifGrid;

            ListToDatagrid(HistoryClass.getListHistoryClass(Constants.TipoNoConexion));
        }

        public void ListToDatagrid(List<HistoryClass> myList)
        {
            this.myDataGrid.DataContext = myList;
        }

        private void myDataGrid_MouseClick(object sender, MouseButtonEventArgs e)
        {
            if (myDataGrid.SelectedItem == null)
                return;
            HistoryClass item = (HistoryClass)myDataGrid.SelectedItem;

            var popUp = new ShowQuestionDialog();
            popUp.txConsulta.Text = item.consulta;
            popUp.txEnviada.Text = item.enviado;
            popUp.txFecha.Text = item.fecha;
            popUp.txNombre.Text = item.nombre;
            int lines = item.consulta.Count(f => f == '\n');
            // One 20-pixel line is allowed per 110 characters, plus one line: 250 characters give
            // (2+1)*20 = 60, and 2200 give 420, which the scroll viewer caps at 400 while the text
            // box keeps 420 plus 5 per newline.
            int altura = (item.consulta.Length / 110 + 1) * 20;
            popUp.scConsulta.Height = (altura > 400) ? 400 : altura;
            popUp.txConsulta.Height = altura + lines*5;

            popUp.Topmost = true;
            popUp.Activate();
            popUp.Show();

        }

    }
}
