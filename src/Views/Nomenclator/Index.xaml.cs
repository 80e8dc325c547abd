/*
 * Side menu of the nomenclator section. Each of its three buttons takes the hosting Main window,
 * calls totalWindow on it, and then shows a new Observation, Search or Changes screen. The clicked
 * button is painted with the active gray and the other two are painted white. The constructor
 * highlights the observations button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CaldaVel.Views;
using CaldaVel.Views.Nomenclator;

namespace CaldaVel.Views.Nomenclator
{    
    public partial class Index : UserControl
    {
        /// <summary>
        /// Background for the highlighted button, parsed once per instance from a hex string;
        /// inactive buttons use plain white.
        /// </summary>
        Brush activeColor = (Brush)new BrushConverter().ConvertFrom("#EAEAEA");
        Brush inactiveColor = Brushes.White;        

        public Index()
        {
            InitializeComponent();
            thisButtonActive(btNomenclatorObservaciones);
            thisButtonInactive(btNomenclatorBuscador);
            thisButtonInactive(btNomenclatorCambios);
        }

        private void btNomenclatorObservaciones_Click(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow returns the window that hosts this control; the cast throws
            // InvalidCastException if that window is not Main.
            var mainWindow = (Main) Window.GetWindow(this);
            mainWindow.totalWindow();
            mainWindow.changeScreen(new Observation());

            thisButtonActive(btNomenclatorObservaciones);
            thisButtonInactive(btNomenclatorBuscador);
            thisButtonInactive(btNomenclatorCambios);
        }

        private void btNomenclatorBuscador_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = (Main)Window.GetWindow(this);
            mainWindow.totalWindow();
            mainWindow.changeScreen(new Search());

            thisButtonInactive(btNomenclatorObservaciones);
            thisButtonActive(btNomenclatorBuscador);
            thisButtonInactive(btNomenclatorCambios);
        }

        private void btNomenclatorCambios_Click(object sender, RoutedEventArgs e)
        {
            var mainWindow = (Main)Window.GetWindow(this);
            mainWindow.totalWindow();
            mainWindow.changeScreen(new Changes());

            thisButtonInactive(btNomenclatorObservaciones);
            thisButtonInactive(btNomenclatorBuscador);
            thisButtonActive(btNomenclatorCambios);
        }


        private void thisButtonActive(Button boton)
        {
            boton.Background = activeColor;
        }

        private void thisButtonInactive(Button boton)
        {
            boton.Background = inactiveColor;
        }

    }
}
