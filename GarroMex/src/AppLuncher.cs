using System.Threading;
using Gtk;
using MailImport;

namespace macOS_AppLuncher
{
    public class AppLuncher
    {
        // Starts GTK, opens the main window and runs the main loop until Quit. Callbacks posted to the
        // GTK thread (the workers' completion handlers) run from its main loop.
        public void LoadApp(string basePath)
        {
            Application.Init();
            SynchronizationContext.SetSynchronizationContext(new GtkSynchronizationContext());
            new MainWindow();
            Application.Run();
        }
    }
}
