/*
 * Tab bar for the COVID test section. Each button loads a new screen into the Main window,
 * highlights itself and dims the other button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldaVel.Views.TestCovid
{
    public partial class Index : UserControl
    {
        private Brush activeColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#EAEAEA");
        private Brush inactiveColor = Brushes.White;

        public Index()
        {
            InitializeComponent();
            // Only the new-record button is shaded here, and the history button keeps the
            // background its XAML sets.
            thisButtonActive(btNuevoRegistro);
        }

        private void btNuevoRegistro_Click(object sender, RoutedEventArgs e)
        {
            Main main = (Main)Window.GetWindow(this);
            main.totalWindow();
            main.changeScreen(new New(), null);
            thisButtonActive(btNuevoRegistro);
            thisButtonInactive(btHistorial);
        }

        private void thisButtonActive(Button boton)
        {
            boton.Background = activeColor;
        }

        private void thisButtonInactive(Button boton)
        {
            boton.Background = inactiveColor;
        }

        private void btHistorial_Click(object sender, RoutedEventArgs e)
        {
            Main main = (Main)Window.GetWindow(this);
            main.totalWindow();
            // History is built anew on each click, so its test query runs again.
            main.changeScreen(new History(), null);
            thisButtonInactive(btNuevoRegistro);
            thisButtonActive(btHistorial);
        }
    }
}
