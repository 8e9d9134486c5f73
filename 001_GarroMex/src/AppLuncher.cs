using Gtk;
using MailImport;

namespace macOS_AppLuncher
{
    public class AppLuncher
    {
        // Starts GTK, opens the main window and runs the main loop until Quit.
        public void LoadApp(string basePath)
        {
            Application.Init();
            new MainWindow();
            Application.Run();
        }
    }
}
