// Stand-in for the Extended.Wpf.Toolkit package (not served by the registries here): a
// DateTimePicker that is a text box holding the date and time as text, parsed by the caller.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class DateTimePicker : TextBox
    {
    }
}
