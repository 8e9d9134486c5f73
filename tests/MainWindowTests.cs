/*
 * Starts the program through its entry point and checks the window it shows: the title, the
 * toolbar item count and the file list's column count. Quitting through the quit action has to end
 * that run. It then drives the file choosers behind the open and browse buttons and reads the
 * results through Gui.Rows. Open adds one row per selected mbox and skips other files. Browse
 * picks up mbox files in subfolders, and clear empties the list. The last part clicks clear
 * repeatedly while a background scan of a thousand files is still running; any exception the
 * program raises on the GTK thread fails Run.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using App.Strings;
using MailImport;
using Xunit;

namespace Tests
{
	public class MainWindowTests
	{
		[Fact]
		public void MainOpensTheWindowInTrialAndQuitEndsIt() {
			// The static non-public Main is found by type name in the assembly that holds
			// MainWindow, then invoked with no arguments.
			MethodInfo main = typeof(MainWindow).Assembly.GetType("GarroMex.MainClass").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
			MainWindow window = null;
			string title = null;
			int tools = 0, columns = 0;
			// Run only returns once Main returns, so the quit action must end Main's loop;
			// otherwise Run throws after three minutes.
			Gui.Run(() => main.Invoke(null, new object[] { new string[0] }), shown => {
				window = shown as MainWindow;
				if (window == null) return;
				title = window.Title;
				tools = Gui.Field<Gtk.Toolbar>(window, "mainToolbar").NItems;
				columns = Gui.Field<Gtk.TreeView>(window, "fileTreeView").Columns.Length;
				Gui.Later(() => Gui.Field<Gtk.Action>(window, "quitAction4").Activate());
			});
			Gui.Close(window);
			Assert.Equal(StringTable.GetString48(), title);
			// Three columns match the path, name and count that Gui.Rows reads from each row.
			Assert.Equal(9, tools);
			Assert.Equal(3, columns);
		}

		[Fact]
		public void OpenAddsARowPerMboxFileAndSkipsOtherFiles() {
			string dir = Gui.Folder();
			string three = Gui.Mbox("three", 3, dir), forty = Gui.Mbox("forty", 40, dir), notes = Path.Combine(dir, "notes.txt");
			File.WriteAllText(notes, "not an mbox\n");
			MainWindow window = Gui.Window();
			Gui.Run(() => Gui.Click(window, "openFileButton"), shown => {
				Gtk.FileChooserDialog chooser = shown as Gtk.FileChooserDialog;
				if (chooser == null) return;
				chooser.SetCurrentFolder(dir);
				// The folder loads in the background: select all once its files are listed.
				void SelectAllAndOpen(int tries) {
					chooser.SelectAll();
					// A null Filename means the listing has not loaded yet, so selection is
					// retried every 200 ms, up to 25 more times, before answering Ok anyway.
					if (chooser.Filename == null && tries > 0) Gui.Later(() => SelectAllAndOpen(tries - 1), 200);
					else Gui.Later(() => chooser.Respond(Gtk.ResponseType.Ok), 300);
				}
				Gui.Later(() => SelectAllAndOpen(25), 200);
			});
			List<string[]> rows = Gui.Rows(window);
			Gui.Close(window);
			// Row order is not part of the check; both files share a folder, so sorting by path
			// puts forty before three.
			rows.Sort((a, b) => a[0].CompareTo(b[0]));
			// The count column holds text, so 40 messages appear as "40".
			Assert.Equal(new[] { forty, "forty.mbox", "40" }, rows[0]);
			Assert.Equal(new[] { three, "three.mbox", "3" }, rows[1]);
			Assert.Equal(2, rows.Count);
		}

		[Fact]
		public void BrowseAddsTheMboxFilesBelowTheFolderAndClearEmptiesTheList() {
			string dir = Gui.Folder();
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			// Only the mbox in the subfolder is expected; the text file at the top level must be
			// skipped.
			string inner = Gui.Mbox("inner", 2, Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "notes.txt"), "not an mbox\n");
			MainWindow window = Gui.Window();
			Gui.Run(() => Gui.Click(window, "browseFolderButton"), shown => {
				Gtk.FileChooserDialog chooser = shown as Gtk.FileChooserDialog;
				if (chooser == null) return;
				chooser.SetCurrentFolder(dir);
				Gui.Later(() => chooser.Respond(Gtk.ResponseType.Ok), 500);
			});
			List<string[]> browsed = Gui.Rows(window);
			// No answer is passed, so any dialog other than a message dialog is left alone.
			Gui.Run(() => Gui.Click(window, "clearButton"));
			List<string[]> cleared = Gui.Rows(window);
			// Clear clicked again and again while the scan of a larger folder is still adding files.
			string many = Gui.Folder();
			// A thousand small files make the scan last long enough for clear to be clicked while
			// it runs.
			for (int i = 0; i < 1000; i++) Gui.Mbox("m" + i, 3, many);
			// The worker left by the earlier browse; a different instance in the field shows that
			// a new scan has started.
			BackgroundWorker done = Gui.Field<BackgroundWorker>(window, "scanWorker");
			int clearedWhileScanning = 0;
			Gui.Run(() => Gui.Click(window, "browseFolderButton"), shown => {
				Gtk.FileChooserDialog chooser = shown as Gtk.FileChooserDialog;
				if (chooser == null) return;
				chooser.SetCurrentFolder(many);
				void ClearWhileScanning() {
					BackgroundWorker scan = Gui.Field<BackgroundWorker>(window, "scanWorker");
					// Keeps polling while the old worker is still in place, clicks clear on each
					// pass while the new one is busy, and stops rescheduling once it is idle.
					if (scan != done) {
						if (!scan.IsBusy) return;
						clearedWhileScanning++;
						Gui.Click(window, "clearButton");
					}
					Gui.Later(ClearWhileScanning);
				}
				Gui.Later(() => {
					chooser.Respond(Gtk.ResponseType.Ok);
					ClearWhileScanning();
				}, 500);
			});
			Gui.Close(window);
			Assert.Equal(new[] { inner, "inner.mbox", "2" }, Assert.Single(browsed));
			Assert.Empty(cleared);
			// At least one clear must have landed while the new worker was still busy.
			Assert.True(clearedWhileScanning > 0);
		}
	}
}
