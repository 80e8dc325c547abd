/*
 * Tab bar for the requests section. Each button swaps the main window's content for a newly built
 * screen, shades the chosen button grey and turns the other white.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldaVel.Views.Peticiones
{
    public partial class Index : UserControl
    {
        private Brush activeColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#EAEAEA");
        private Brush inactiveColor = Brushes.White;

        public Index()
        {
            InitializeComponent();
            thisButtonActive(btPeticion);
            thisButtonInactive(btHistorial);
        }

        private void btConsulta_Click(object sender, RoutedEventArgs e)
        {
            // The hosting window must be Main or the cast throws, and the request form is built
            // anew on every click.
            Main main = (Main)Window.GetWindow(this);
            main.totalWindow();
            main.changeScreen(new Question(), null);
            thisButtonActive(btPeticion);
            thisButtonInactive(btHistorial);
        }

        private void btHistorial_Click(object sender, RoutedEventArgs e)
        {
            Main main = (Main)Window.GetWindow(this);
            main.totalWindow();
            // A new History is built on every click, so its sync chain and data load run again.
            main.changeScreen(new History(), null);
            thisButtonInactive(btPeticion);
            thisButtonActive(btHistorial);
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
