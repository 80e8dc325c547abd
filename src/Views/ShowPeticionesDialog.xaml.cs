using System.Windows;

namespace CaldaVel.Views
{
    /// <summary>
    /// Lógica de interacción para ShowPeticionesDialog.xaml
    /// </summary>
    public partial class ShowPeticionesDialog : Window
    {
        /// <summary>
        /// Only loads the window's markup; there is no behaviour here.
        /// </summary>
        public ShowPeticionesDialog()
        {
            InitializeComponent();
        }
    }
}
