/*
 * Switches the main window between the query form and the dispensation history. Each button asks
 * the hosting Main window to expand and load a fresh view, then highlights itself and clears the
 * other button. Only the background brush marks which view is active.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldaVel.Views.Dispensacion
{
    /// <summary>
    /// Lógica de interacción para Index.xaml
    /// </summary>
    public partial class Index : UserControl
    {
        /// <summary>
        /// The active grey brush is parsed from a hex string once per Index instance and reused for
        /// every highlight.
        /// </summary>
        Brush activeColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#EAEAEA");
        Brush inactiveColor = Brushes.White;
        public Index()
        {
            InitializeComponent();
            // After these four calls the control starts with Consulta highlighted and Historial
            // plain, matching the view shown first.
            thisButtonInactive(this.btConsulta);
            thisButtonInactive(this.btHistorial);
            thisButtonActive(this.btConsulta);
            thisButtonInactive(this.btHistorial);
        }
        private void btConsulta_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The cast assumes the hosting window is Main; any other host makes the cast throw.
            Main main = (Main)System.Windows.Window.GetWindow(this);
            main.totalWindow();
            // A new Question is built on each click, so the form always starts empty.
            main.changeScreen(new Question(), null);
            this.thisButtonActive(this.btConsulta);
            this.thisButtonInactive(this.btHistorial);
        }

        private void btHistorial_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Main main = (Main)System.Windows.Window.GetWindow(this);
            main.totalWindow();
            // A new History is built on each click, so it re-runs the sync check and reloads its
            // list.
            main.changeScreen(new History(), null);
            this.thisButtonInactive(this.btConsulta);
            this.thisButtonActive(this.btHistorial);
        }

        /// <summary>
        /// The highlight is shown only by background colour; no other button state changes.
        /// </summary>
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
