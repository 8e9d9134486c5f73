using System.Threading;
using Gtk;

namespace macOS_AppLuncher
{
    // The GTK thread's synchronization context: a callback posted to it, such as a BackgroundWorker's
    // RunWorkerCompleted, runs on the GTK thread from the main loop.
    public class GtkSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            Application.Invoke(delegate { d(state); });
        }
    }
}
