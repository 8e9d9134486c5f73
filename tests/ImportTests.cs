/*
 * Drives the ImportDialog, opened either from the import action or from the filter button, and
 * checks the local IMAP server afterwards. Each mbox is expected in its own folder: a string-table
 * prefix, a slash, then the file name. The first test uploads two files and expects 30 of 40
 * messages for the larger one. It also checks that the main status label and the dialog's label
 * end on the same text. The second test walks through the empty-field warnings and a refused login
 * before retrying with the right password. It checks the message texts, the single URL passed to
 * the browser script, and that nothing was uploaded before the retry.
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
	public class ImportTests
	{
		static string Folder(string root, string mbox) {
			return root + "/" + Path.GetFileName(mbox);
		}

		[Fact]
		public void ImportUploadsEachFileIntoItsOwnFolderUpToTheTrialLimit() {
			string three = Gui.Mbox("three", 3), forty = Gui.Mbox("forty", 40);
			MainWindow window = Gui.Window(three, forty);
			List<string> texts = null;
			// Locals captured by the answer lambda, unlike the static fields ExportTests uses for
			// the same checks.
			bool handledWhileConnecting = false;
			Gui.Run(() => Gui.Field<Gtk.Action>(window, "importAction").Activate(), shown => {
				ImportDialog dialog = shown as ImportDialog;
				if (dialog == null) return;
				// Only texts set on label10 from this point on are recorded; the last one is
				// compared with the main window's status.
				texts = Gui.Texts(Gui.Field<Gtk.Label>(dialog, "label10"));
				Gui.Type(dialog, "entryUsername", "test");
				Gui.Type(dialog, "entryPassword", "secret");
				Gui.Later(() => {
					// The dialog handles its events while it logs in, before the upload's worker starts.
					Gui.Later(() => handledWhileConnecting = Gui.Field<BackgroundWorker>(dialog, "backgroundWorker") == null);
					Gui.Click(dialog, "btnTest");
					// The dialog closes after 500 ms, and Run returns once the import action's
					// handler has returned.
					Gui.Later(() => dialog.Respond(Gtk.ResponseType.Close), 500);
				});
			});
			string status = Gui.Field<Gtk.Label>(window, "statusLabel").Text;
			Gui.Close(window);
			List<IMessageSummary> small = Gui.ServerFolder(Folder(StringTable.GetString602(), three));
			Assert.Equal(new[] { "message 1", "message 2", "message 3" }, small.Select(m => m.Envelope.Subject));
			Assert.Equal(30, Gui.ServerFolder(Folder(StringTable.GetString602(), forty)).Count);
			Assert.Equal(StringTable.GetString443(), status);
			Assert.Equal(StringTable.GetString443(), texts.Last());
			Assert.True(handledWhileConnecting);
		}

		[Fact]
		public void ImportFromTheFilterButtonWarnsOnEmptyFieldsShowsTheLoginErrorAndLogsInAgain() {
			string mbox = Gui.Mbox("refused", 2);
			MainWindow window = Gui.Window(mbox);
			// Empties the browser log so that only URLs opened during this test are counted.
			Gui.Opened(0);
			List<IMessageSummary> afterRefusal = new List<IMessageSummary>();
			List<string> messages = Gui.Run(() => Gui.Click(window, "filterButton"), shown => {
				ImportDialog dialog = shown as ImportDialog;
				if (dialog == null) return;
				Gui.Later(() => {
					// Three clicks in a row: both fields empty, then only the user name filled,
					// then a wrong password; each is expected to produce exactly one message
					// dialog.
					Gui.Click(dialog, "btnTest");
					Gui.Type(dialog, "entryUsername", "test");
					Gui.Click(dialog, "btnTest");
					Gui.Type(dialog, "entryPassword", "wrong");
					Gui.Click(dialog, "btnTest");
					// Read while the dialog is still open, right after the refusal; the assertion
					// below expects null, meaning no folder exists yet.
					afterRefusal = Gui.ServerFolder(Folder(StringTable.GetString602(), mbox));
					// A second attempt with the right password does not end on the first one's error.
					Gui.Type(dialog, "entryPassword", "secret");
					Gui.Click(dialog, "btnTest");
					Gui.Later(() => dialog.Respond(Gtk.ResponseType.Close), 500);
				});
			});
			Gui.Close(window);
			Assert.Equal(3, messages.Count);
			Assert.Equal(StringTable.GetString542(), messages[0]);
			Assert.Equal(StringTable.GetString543(), messages[1]);
			// The third message is a string-table prefix followed by the server's own error text.
			Assert.Equal(StringTable.GetString613() + "Authentication failed.", messages[2]);
			// Opened(1) waits up to about ten seconds for one logged URL and expects exactly one.
			Assert.Equal(new[] { StringTable.GetString614() }, Gui.Opened(1));
			Assert.Null(afterRefusal);
			// Both messages arrive once the retry with the right password succeeds.
			Assert.Equal(2, Gui.ServerFolder(Folder(StringTable.GetString602(), mbox)).Count);
		}
	}
}
