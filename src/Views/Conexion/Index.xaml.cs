/*
 * Switches the main window between the query form and the history view, and highlights the button
 * of whichever is showing. Each click handler expands the main window, swaps in a fresh control
 * and then recolours both buttons so that only one carries activeColor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FontAwesome.WPF;
using Microsoft.Toolkit.Uwp.Notifications;
using CaldaVel.Utils;

namespace CaldaVel.Views.Conexion
{
    public partial class Index : UserControl
    {
        private Brush activeColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#EAEAEA");
        private Brush inactiveColor = Brushes.White;

        public Index()
        {
            InitializeComponent();
            // The net effect of these four calls is that the query button starts highlighted and
            // the history button starts plain.
            this.thisButtonInactive(btConsulta);
            this.thisButtonInactive(btHistorial);
            this.thisButtonActive(btConsulta);
            this.thisButtonInactive(btHistorial);
        }

        private void btConsulta_Click(object sender, RoutedEventArgs e)
        {
            // Window.GetWindow must return a Main for this cast to work, so this control has to be
            // hosted inside that window.
            Main mainWindow = ((Main)Window.GetWindow(this));
            mainWindow.totalWindow();
            mainWindow.changeScreen(new Conexion.Question(), null);
            this.thisButtonActive(btConsulta);
            this.thisButtonInactive(btHistorial);
        }

        private void btHistorial_Click(object sender, RoutedEventArgs e)
        {
            Main mainWindow = ((Main)Window.GetWindow(this));
            mainWindow.totalWindow();
            mainWindow.changeScreen(new Conexion.History(), null);
            this.thisButtonInactive(btConsulta);
            this.thisButtonActive(btHistorial);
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
