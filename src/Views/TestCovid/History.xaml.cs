/*
 * Lists the logged user's COVID tests in a grid, fetched by the user's idContactoNavision when the
 * connection check passes, and binds an empty list otherwise. The height layout uses the same
 * constants as the request history.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using CaldaVel.DTO;
using CaldaVel.Models.local;
using CaldaVel.Models.Query;
using CaldaVel.Utils;

namespace CaldaVel.Views.TestCovid
{
    public partial class History : UserControl
    {
        private L_USUARIOS userLogged;
        private MySQLConnectionByQuery mysql;

        public double myHeight { get; set; }

        public History()
        {
            InitializeComponent();
            userLogged = Tools.GetLoggedUser();
            string idColegiado = userLogged.idContactoNavision.ToString();
            List<TCovidDTO> tests = new List<TCovidDTO>();
            // Offline, no query runs and the bound list stays empty rather than null.
            if (Tools.OKConnection())
            {
                mysql = new MySQLConnectionByQuery();
                tests.AddRange(mysql.ChargeTCovid(idColegiado));
            }
            myHeight = Tools.getTotalHeight() - Constants.semiOpenHeight;
            ScrollV.Height = myHeight - Constants.DifScrollV;
            Grid.Height = myHeight - Constants.DifGrid;
            ListToDatagrid(tests);
        }

        public void ListToDatagrid(List<TCovidDTO> myList)
        {
            myDataGrid.DataContext = myList;
        }
    }
}
