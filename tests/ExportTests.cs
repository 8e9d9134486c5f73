/*
 * Drives the main window's export action the way a user would and then checks what reached the
 * local IMAP server. Export fills the MigrationDialog's user and password entries, clicks connect
 * from the main loop and closes the dialog half a second later. It returns the texts of the
 * message dialogs that Run saw. It also records two things in static fields, which the assertions
 * read after Run returns: the dialog's status label texts, and whether events were handled while
 * logging in.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using App.Strings;
using MailImport;
using MailKit;
using Xunit;

namespace Tests
{
	public class ExportTests
	{
		/// <summary>
		/// Each exported mbox is looked up in its own server folder: a prefix from the string
		/// table, a slash, then the file name without its directory.
		/// </summary>
		static string Folder(string mbox) {
			return StringTable.GetString549() + "/" + Path.GetFileName(mbox);
		}

		// The texts of the last export dialog's status label, and whether it handled its events while it logged in.
		static List<string> texts;
		static bool handledWhileConnecting;

		static List<string> Export(MainWindow window, string user, string password) {
			// The answer runs for each newly visible window that is not a message dialog, so
			// anything but the MigrationDialog is skipped.
			return Gui.Run(() => Gui.Field<Gtk.Action>(window, "exportAction").Activate(), shown => {
				MigrationDialog dialog = shown as MigrationDialog;
				if (dialog == null) return;
				texts = Gui.Texts(Gui.Field<Gtk.Label>(dialog, "lblInfo"));
				Gui.Type(dialog, "txtUsername", user);
				Gui.Type(dialog, "txtPassword", password);
				Gui.Later(() => {
					// Reset so that a value left by an earlier Export call cannot carry over.
					handledWhileConnecting = false;
					// Queued before the click, so it can only run once the main loop regains
					// control; it sees a null worker, and sets true, only if that happens before
					// the dialog creates its worker.
					Gui.Later(() => handledWhileConnecting = Gui.Field<BackgroundWorker>(dialog, "worker") == null);
					Gui.Click(dialog, "btnConnect");
					// The dialog closes 500 ms later whether or not the export has finished.
					Gui.Later(() => dialog.Respond(Gtk.ResponseType.Close), 500);
				});
			});
		}

		[Fact]
		public void ExportKeepsEveryMessageOfASmallFileAndTheTrialLimitOfALargeOne() {
			string four = Gui.Mbox("four", 4), forty = Gui.Mbox("forty", 40);
			MainWindow window = Gui.Window(four, forty);
			Export(window, "test", "secret");
			string status = Gui.Field<Gtk.Label>(window, "statusLabel").Text;
			Gui.Close(window);
			List<IMessageSummary> small = Gui.ServerFolder(Folder(four));
			Assert.Equal(new[] { "message 1", "message 2", "message 3", "message 4" }, small.Select(m => m.Envelope.Subject));
			Assert.All(small, m => Assert.True(m.Flags.Value.HasFlag(MessageFlags.Seen)));
			// Forty messages go in, but only 30 are expected on the server.
			Assert.Equal(30, Gui.ServerFolder(Folder(forty)).Count);
			Assert.Equal(StringTable.GetString443(), status);
			Assert.Equal(StringTable.GetString443(), texts.Last());
			Assert.True(handledWhileConnecting);
		}

		[Fact]
		public void ExportWarnsOnEmptyFieldsAndAWrongPasswordUploadsNothing() {
			string mbox = Gui.Mbox("refused", 2);
			MainWindow window = Gui.Window(mbox);
			// Each call opens a fresh dialog, so the list holds one warning per attempt, in call
			// order.
			List<string> messages = Export(window, "", "secret");
			messages.AddRange(Export(window, "test", ""));
			messages.AddRange(Export(window, "test", "wrong"));
			Gui.Close(window);
			Assert.Equal(new[] { StringTable.GetString542(), StringTable.GetString543(), StringTable.GetString548() }, messages);
			// Null means no folder exists, so none of the three attempts uploaded anything.
			Assert.Null(Gui.ServerFolder(Folder(mbox)));
		}
	}
}
