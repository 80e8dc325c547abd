/*
 * A top-level window whose controls the caller fills in and sizes, while its code-behind only
 * loads the XAML layout.
 */
using CaldaVel.Utils;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;

namespace CaldaVel.Views.Dispensacion
{
    /// <summary>
    /// Lógica de interacción para ShowQuestionDialog.xaml
    /// </summary>
    public partial class ShowQuestionDialog : Window
    {
        public ShowQuestionDialog()
        {
            InitializeComponent();

        }

    }
    

}
