using System.Windows;

namespace CaldaVel.Views
{
    /// <summary>
    /// Lógica de interacción para ShowDialog.xaml
    /// </summary>
    public partial class ShowDialog : Window
    {
        /// <summary>
        /// Only loads the window's markup; there is no behaviour here.
        /// </summary>
        public ShowDialog()
        {
            InitializeComponent();
        }
    }
}
