/*
 * Checks the configuration file kept in the window's data directory. A window that starts without
 * that file writes a new one, and four actions open URLs built from it. A later window reads the
 * edited copy from disk instead of rewriting it. The help link proves this by opening the edited
 * URL. The registration dialog warns once per submit with a missing field, and a refused code
 * leaves no licence file and keeps the trial title.
 */
using System.Collections.Generic;
using System.IO;
using App.Strings;
using MailImport;
using Xunit;

namespace Tests
{
	public class ProductServerTests
	{
		static string Config(MainWindow window) {
			// The data directory comes from the window's private field; the file name comes from
			// the string table.
			return Path.Combine(Gui.Field<string>(window, "dataDirectory"), StringTable.GetString18());
		}

		[Fact]
		public void StartFetchesTheConfigOnceAndTheLinksOpenItsUrls() {
			Gui.Opened(0);
			MainWindow first = Gui.Window();
			// Deleted so that the next window has to write a fresh copy at start.
			File.Delete(Config(first));
			Gui.Close(first);
			MainWindow window = Gui.Window();
			string config = File.ReadAllText(Config(window));
			List<string> opened = new List<string>();
			foreach (string action in new[] { "helpAction", "websiteAction3", "linkOneAction", "linkTwoAction" }) {
				// Each action is expected to pass one URL to the browser script; Opened empties
				// the log after each read.
				Gui.Run(() => Gui.Field<Gtk.Action>(window, action).Activate());
				opened.AddRange(Gui.Opened(1));
			}
			Gui.Close(window);
			// Rewrites the help entry so that the next window's help link proves it read this file
			// rather than a new one.
			File.WriteAllText(Config(window), config.Replace("/GetString27<", "/cached<"));
			MainWindow cached = Gui.Window();
			Gui.Run(() => Gui.Field<Gtk.Action>(cached, "helpAction").Activate());
			string[] help = Gui.Opened(1);
			Gui.Close(cached);
			// Keeps everything up to and including the last slash, so a value shaped like "a/b/c"
			// gives "a/b/".
			string server = StringTable.GetString19().Substring(0, StringTable.GetString19().LastIndexOf('/') + 1);
			Assert.Contains("<" + StringTable.GetString21() + ">", config);
			Assert.Equal(new[] { server + "GetString27", server + "GetString24", server + "GetString28", server + "GetString29" }, opened);
			Assert.Equal(new[] { server + "cached" }, help);
		}

		[Fact]
		public void RegistrationWarnsOnEmptyFieldsAndTheRefusalKeepsTheTrial() {
			MainWindow window = Gui.Window();
			List<string> messages = Gui.Run(() => Gui.Click(window, "settingsButton"), shown => {
				RegistrationDialog dialog = shown as RegistrationDialog;
				if (dialog == null) return;
				Gui.Later(() => {
					// Three submits: both fields empty, then only the name filled, then both
					// filled; each is expected to show one message.
					Gui.Click(dialog, "submitButton");
					Gui.Type(dialog, "nameEntry", "user");
					Gui.Click(dialog, "submitButton");
					Gui.Type(dialog, "codeEntry", "code");
					Gui.Click(dialog, "submitButton");
					dialog.Respond(Gtk.ResponseType.Cancel);
				});
			});
			string title = window.Title;
			string licence = Path.Combine(Gui.Field<string>(window, "dataDirectory"), StringTable.GetString32());
			Gui.Close(window);
			Assert.Equal(new[] { StringTable.GetString645(), StringTable.GetString646(), StringTable.GetString653() }, messages);
			// The refused code must not leave a licence file in the data directory.
			Assert.False(File.Exists(licence));
			// An unchanged title means the window still shows the trial.
			Assert.Equal(StringTable.GetString48(), title);
		}
	}
}
