/*
 * Tab bar for the three Dudas screens. Each button replaces the content of the host Main window
 * with a newly built FAQ, new-query or history control, shades that button and sets the other two
 * to white.
 */
using CaldaVel.Utils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CaldaVel.Views.Dudas
{
    /// <summary>
    /// Lógica de interacción para Index.xaml
    /// </summary>
    public partial class Index : UserControl
    {
        /// <summary>
        /// Light grey background that marks the selected button.
        /// </summary>
        private Brush activeColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#EAEAEA");
        private Brush inactiveColor = Brushes.White;

        public Index()
        {
            InitializeComponent();
            // Starts with the FAQ button marked, although the constructor itself loads no screen.
            thisButtonActive(btPreguntas);
            thisButtonInactive(btConsulta);
            thisButtonInactive(btHistorial);
        }

        private void btnPregunas_Click(object sender, RoutedEventArgs e)
        {
            // The host window must be CaldaVel.Views.Main. The cast throws otherwise, and GetWindow
            // returns null before this control is attached to a window.
            CaldaVel.Views.Main myVentana = (CaldaVel.Views.Main)Window.GetWindow(this);
            // totalWindow runs before every screen change. Because each click builds a new
            // control, FrequentlyAsked and History reload their data every time they are opened.
            myVentana.totalWindow();
            myVentana.changeScreen(new FrequentlyAsked(), null);
            thisButtonActive(btPreguntas);
            thisButtonInactive(btConsulta);
            thisButtonInactive(btHistorial);
        }

        private void btConsulta_Click(object sender, RoutedEventArgs e)
        {
            CaldaVel.Views.Main myVentana = (CaldaVel.Views.Main)Window.GetWindow(this);
            myVentana.totalWindow();
            Question consulta = new Question();
            myVentana.changeScreen(consulta, null);
            thisButtonInactive(btPreguntas); thisButtonActive(btConsulta); thisButtonInactive(btHistorial);
        }


        private void btHistorial_Click(object sender, RoutedEventArgs e)
        {
            CaldaVel.Views.Main myVentana = (CaldaVel.Views.Main)Window.GetWindow(this);
            myVentana.totalWindow();
            myVentana.changeScreen(new History(), null);
            thisButtonInactive(btPreguntas); thisButtonInactive(btConsulta); thisButtonActive(btHistorial);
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
