/*
 * Shows a request history in a grid and, when a row is clicked, opens a dialog with that request's
 * details and item lines. The constructor first runs a sync chain, then sizes the scroll area and
 * grid from the window height, then binds the rows. The click handler reads the selected row,
 * loads its lines from the local database and formats them as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using CaldaVel.Models.local;
using CaldaVel.Utils;

namespace CaldaVel.Views.Peticiones
{
    public partial class History : UserControl
    {
        public double myHeight { get; set; }

        public History()
        {
            InitializeComponent();
            // The && chain short-circuits, so each sync runs only if the step before it returned
            // true. The flag is set only when all four steps succeed.
            if (Tools.DoUpdatePeticiones() && Tools.OKConnection() && Tools.PeticionesSync() && Tools.PeticionesLineasSync())
            {
                Tools.PeticionesUpdatedToYes();
            }
            myHeight = Tools.getTotalHeight() - Constants.semiOpenHeight;
            ScrollV.Height = myHeight - Constants.DifScrollV;
            Grid.Height = myHeight - Constants.DifGrid;
            ListToDatagrid(HistoryClassPeticiones.getListHistoryClassPeticiones());
        }

        public void ListToDatagrid(List<HistoryClassPeticiones> myList)
        {
            myDataGrid.DataContext = myList;
        }

        private void myDataGrid_MouseClick(object sender, EventArgs e)
        {
            using COFALOCALEntities db = new COFALOCALEntities();
            if (myDataGrid.SelectedItem == null)
            {
                return;
            }
            HistoryClassPeticiones peticion = (HistoryClassPeticiones)myDataGrid.SelectedItem;
            ShowPeticionesDialog dialog = new ShowPeticionesDialog();
            dialog.txEnviada.Text = peticion.enviado;
            dialog.txFecha.Text = peticion.fecha;
            // The numeric id is the text after the first underscore, so "X_123" gives 123. With no
            // underscore, IndexOf gives -1, so the whole string is parsed, and Convert.ToInt64
            // throws on non-digits.
            int inicio = peticion.sidPeticion.IndexOf("_") + 1;
            int longitud = peticion.sidPeticion.Length - inicio;
            string idTexto = peticion.sidPeticion.Substring(inicio, longitud);
            long idPeticion = Convert.ToInt64(idTexto);
            dialog.txIdpeticion.Text = "#" + peticion.sidPeticion;
            dialog.txAlmacen.Text = peticion.almacen;
            // Lines and products are matched by id in memory. SingleOrDefault throws on duplicate
            // ids and gives null for a missing product, whose number and description stay empty.
            List<L_PETICIONES_PRODUCTOS> productos = Tools.getProducts();
            List<L_PETICIONES_LINEAS> lineas = db.L_PETICIONES_LINEAS.Where(x => x.idPeticion == idPeticion).ToList();
            string articulos = "";
            foreach (L_PETICIONES_LINEAS item in lineas)
            {
                // Quantities below 10 get two leading spaces so they line up, so 5 becomes "  5
                // unid. ...".
                articulos += item.cantidad < 10 ? "  " + item.cantidad.ToString() : item.cantidad.ToString();
                articulos = articulos + " unid. " + productos.SingleOrDefault(x => x.id == item.idProducto)?.numArticulo + " - " + productos.SingleOrDefault(x => x.id == item.idProducto)?.desc + "\n";
            }
            dialog.txArticulos.Text = articulos;
            dialog.Topmost = true;
            dialog.Activate();
            dialog.Show();
        }
    }
}
