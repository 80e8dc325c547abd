/*
 * Window whose code only loads its XAML layout.
 */
using System.Windows;

namespace CaldaVel.Views
{
    public partial class ShowQuestionDialog : Window
    {
        public ShowQuestionDialog()
        {
            InitializeComponent();
        }
    }
}
