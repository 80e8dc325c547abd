/*
 * Sets the Spanish (es-ES) culture, puts an icon in the system tray whose presses show, hide or
 * exit the main view, routes WebRequest traffic through the configured Proxy, and turns unhandled
 * UI-thread exceptions into a continue-or-close dialog. The tray handlers share one piece of
 * state, Application.Current.MainWindow, and read a null value as the view being hidden.
 * abrirVentana builds and assigns a new Views.Main, and cerrarVentana closes whatever is assigned.
 */
using CaldaVel.Resources;
using CaldaVel.Utils;
using Hardcodet.Wpf.TaskbarNotification;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace CaldaVel
{
  public partial class App : System.Windows.Application
  {
    private TaskbarIcon notifyIcon;

    protected override void OnStartup(StartupEventArgs e)
    {
      base.OnStartup(e);
      Thread.CurrentThread.CurrentCulture = new CultureInfo("es-ES");
      Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-ES");
      // WPF formats bound dates and numbers with each element's Language, which defaults to en-US
      // whatever the thread culture is, so the default is replaced with es-ES; metadata can be
      // overridden only once per type in a process.
      FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

      NotifyIcon trayIcon = new NotifyIcon
      {
        Visible = true,
        Icon = System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetExecutingAssembly().Location),
        BalloonTipText = "Doble click para mostrar ventana, click con el derecho para menu"
      };
      trayIcon.DoubleClick += _notifyIcon_DoubleClick;
      // MouseDown fires for every button. A right single-click opens the menu, and any other press
      // toggles the main view, but for the second press of a double click, which only shows it.
      trayIcon.MouseDown += _notifyIcon_RightClick;
    }

    private void _notifyIcon_RightClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // The enabled menu items and the toggle below both depend on this flag.
      bool isOpen = false;
      if (System.Windows.Application.Current.MainWindow != null)
      {
        isOpen = true;
      }
      if (e.Button == MouseButtons.Right && e.Clicks == 1)
      {
        // The menu is rebuilt on every right click, so with a view open Mostrar is disabled and
        // Ocultar enabled, and with none it is the reverse.
        ContextMenuStrip menu = new ContextMenuStrip();

        ToolStripMenuItem showItem = new ToolStripMenuItem("Mostrar SYVODEX", null, null, "Mostrar SYVODEX");
        showItem.Click += abrirVentana;
        if (isOpen)
        {
          showItem.Enabled = false;
        }
        else
        {
          showItem.Enabled = true;
        }
        menu.Items.Add(showItem);

        ToolStripMenuItem hideItem = new ToolStripMenuItem("Ocultar SYVODEX", null, null, "Ocultar SYVODEX");
        hideItem.Click += cerrarVentana;
        if (isOpen)
        {
          hideItem.Enabled = true;
        }
        else
        {
          hideItem.Enabled = false;
        }
        menu.Items.Add(hideItem);

        menu.Items.Add(new ToolStripSeparator());

        ToolStripMenuItem exitItem = new ToolStripMenuItem("Cerrar el programa", null, null, "Cerrar el programa");
        exitItem.Click += exitVentana;
        menu.Items.Add(exitItem);

        // The return keeps a right click from also toggling the view.
        menu.Show(Cursor.Position);
        return;
      }
      if (isOpen)
      {
        if (e.Clicks == 1)
        {
          cerrarVentana(null, null);
        }
        return;
      }
      abrirVentana(null, null);
    }

    private void _notifyIcon_DoubleClick(object sender, EventArgs e)
    {
    }

    private void abrirVentana(object sender, EventArgs e)
    {
      // A new view is created on each show rather than reopening a closed one.
      System.Windows.Application.Current.MainWindow = new Views.Main();
      System.Windows.Application.Current.MainWindow.Show();
    }

    private void cerrarVentana(object sender, EventArgs e)
    {
      if (System.Windows.Application.Current.MainWindow != null)
      {
        System.Windows.Application.Current.MainWindow.Close();
      }
    }

    private void exitVentana(object sender, EventArgs e)
    {
      // Kill ends the process at once, so OnExit and window Closing handlers do not run.
      Process.GetCurrentProcess().Kill();
    }

    private void Application_Startup(object sender, StartupEventArgs e)
    {
      System.Windows.Application.Current.DispatcherUnhandledException += AppDispatcherUnhandledException;
      // The proxy is installed only when both address and port are set. With user and password
      // both empty it sends the logged-on Windows credentials, and otherwise it sends the given
      // pair.
      if (!string.IsNullOrEmpty(Proxy.IP) && !string.IsNullOrEmpty(Proxy.PORT))
      {
        IWebProxy proxy = new WebProxy(Proxy.IP, Parse.parseInt(Proxy.PORT));
        if (string.IsNullOrEmpty(Proxy.USER) && string.IsNullOrEmpty(Proxy.PASSWORD))
        {
          proxy.Credentials = CredentialCache.DefaultCredentials;
        }
        else
        {
          proxy.Credentials = new NetworkCredential(Proxy.USER, Proxy.PASSWORD);
        }
        WebRequest.DefaultWebProxy = proxy;
      }
    }

    private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
      ShowUnhandledException(e);
    }

    private void ShowUnhandledException(DispatcherUnhandledExceptionEventArgs e)
    {
      // Marking the exception handled keeps the dispatcher running.
      e.Handled = true;

      string errorMessage = string.Format("An application error occurred.\nPlease check whether your data is correct and repeat the action. If this error occurs again there seems to be a more serious malfunction in the application, and you better close it.\n\nError: {0}\n\nDo you want to continue?\n(if you click Yes you will continue with your work, if you click No the application will close)",
        e.Exception.Message + (e.Exception.InnerException != null ? "\n" + e.Exception.InnerException.Message : null));

      // Only No here followed by Yes on the warning shuts down; Yes or Cancel at either step
      // returns to work. An inner exception's message, if any, is appended on its own line.
      if (System.Windows.MessageBox.Show(errorMessage, "Application Error", MessageBoxButton.YesNoCancel, MessageBoxImage.Error) == MessageBoxResult.No)
      {
        if (System.Windows.MessageBox.Show("WARNING: The application will close. Any changes will not be saved!\nDo you really want to close it?", "Close the application!", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning) == MessageBoxResult.Yes)
        {
          System.Windows.Application.Current.Shutdown();
        }
      }
    }

    protected override void OnExit(ExitEventArgs e)
    {
      notifyIcon?.Dispose();
      base.OnExit(e);
    }
  }
}
