// Stand-in for the Hardcodet.NotifyIcon.Wpf package (not served by the registries here). The
// program shows its tray icon through Windows Forms and only keeps and disposes this field.
using System;
using System.Windows;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : FrameworkElement, IDisposable
    {
        public void Dispose()
        {
        }
    }
}
