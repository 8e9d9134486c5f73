using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using App.Strings;
using MailImport;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	// Runs the program's GTK code on one thread as a user would drive it: each dialog it shows is handed to
	// the test's answer, message dialogs are recorded and closed. Also makes mbox files and reads the mail server.
	static class Gui
	{
		static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
		static Exception failure;
		public static readonly string BrowserLog = Temp("browser.log");

		static Gui() {
			string browser = Temp("browser.sh");
			File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" >> '" + BrowserLog + "'\n");
			Process.Start("chmod", "+x " + browser).WaitForExit();
			Environment.SetEnvironmentVariable("BROWSER", browser);
			Thread thread = new Thread(() => {
				Gtk.Application.Init();
				SynchronizationContext.SetSynchronizationContext(new macOS_AppLuncher.GtkSynchronizationContext());
				// An exception in one of the program's GTK handlers fails the test instead of ending the run.
				GLib.ExceptionManager.UnhandledException += args => {
					failure = failure ?? (Exception)args.ExceptionObject;
					args.ExitApplication = false;
				};
				foreach (Action action in work.GetConsumingEnumerable()) action();
			});
			thread.IsBackground = true;
			thread.Start();
		}

		public static string Folder() {
			string dir = Path.Combine(Path.GetTempPath(), "mailimport-tests", Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(dir);
			return dir;
		}

		public static string Temp(string name) {
			return Path.Combine(Folder(), name);
		}

		// The URLs handed to the browser since the last call, waiting for count of them.
		public static string[] Opened(int count) {
			for (int i = 0; i < 50 && (!File.Exists(BrowserLog) || File.ReadAllLines(BrowserLog).Length < count); i++) Thread.Sleep(200);
			string[] lines = File.Exists(BrowserLog) ? File.ReadAllLines(BrowserLog) : new string[0];
			File.Delete(BrowserLog);
			return lines;
		}

		// Runs action on the GTK thread and returns the messages that it showed.
		public static List<string> Run(Action action, Action<Gtk.Window> answer = null) {
			List<string> messages = new List<string>();
			failure = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim()) {
				work.Add(() => {
					HashSet<Gtk.Window> seen = new HashSet<Gtk.Window>();
					uint tick = GLib.Timeout.Add(100, () => {
						foreach (Gtk.Window window in Gtk.Window.ListToplevels()) {
							if (!window.Visible || !seen.Add(window)) continue;
							Gtk.MessageDialog message = window as Gtk.MessageDialog;
							if (message != null) {
								messages.Add(message.Text);
								Later(() => message.Respond(Gtk.ResponseType.Close));
							} else if (answer != null) Guard(() => answer(window));
						}
						return true;
					});
					Guard(action);
					GLib.Source.Remove(tick);
					done.Set();
				});
				if (!done.Wait(TimeSpan.FromMinutes(3))) throw new TimeoutException("the GTK thread did not come back");
			}
			if (failure != null) throw new Exception("on the GTK thread", failure);
			return messages;
		}

		static void Guard(Action action) {
			try {
				action();
			} catch (Exception e) {
				failure = failure ?? e;
			}
		}

		// Runs action from the main loop once the current callback has returned.
		public static void Later(Action action, uint delay = 0) {
			GLib.Timeout.Add(delay, () => {
				Guard(action);
				return false;
			});
		}

		// The texts that the label shows from now on; one set from another thread than the GTK thread is marked so.
		public static List<string> Texts(Gtk.Label label) {
			List<string> texts = new List<string>();
			Thread gtk = Thread.CurrentThread;
			label.AddNotification("label", (o, args) => texts.Add((Thread.CurrentThread == gtk ? "" : "off the GTK thread: ") + label.Text));
			return texts;
		}

		public static T Field<T>(object target, string name) {
			for (Type type = target.GetType(); type != null; type = type.BaseType) {
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null) return (T)field.GetValue(target);
			}
			throw new MissingFieldException(target.GetType().Name, name);
		}

		public static void Call(object target, string name, params object[] args) {
			target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
		}

		public static void Click(object target, string button) {
			Field<Gtk.Button>(target, button).Click();
		}

		public static void Type(object target, string entry, string text) {
			Field<Gtk.Entry>(target, entry).Text = text;
		}

		// A main window, as the launcher creates it, holding the given mbox files.
		public static MainWindow Window(params string[] mboxes) {
			MainWindow window = null;
			Run(() => {
				window = new MainWindow();
				foreach (string mbox in mboxes) Call(window, "AddMailbox", mbox, Path.GetFileName(mbox));
				Call(window, "RefreshFileList");
			});
			return window;
		}

		public static void Close(Gtk.Window window) {
			Run(window.Destroy);
		}

		// The rows of the window's file list: path, name, message count.
		public static List<string[]> Rows(MainWindow window) {
			List<string[]> rows = new List<string[]>();
			Gtk.TreeModel model = Field<Gtk.TreeView>(window, "fileTreeView").Model;
			model.Foreach((m, path, iter) => {
				rows.Add(new[] { (string)m.GetValue(iter, 0), (string)m.GetValue(iter, 1), (string)m.GetValue(iter, 2) });
				return false;
			});
			return rows;
		}

		// An mbox file of count messages whose subjects are "message 1" and on, under a new folder.
		public static string Mbox(string stem, int count, string dir = null) {
			string path = dir == null ? Temp(stem + Guid.NewGuid().ToString("N").Substring(0, 6) + ".mbox") : Path.Combine(dir, stem + ".mbox");
			StringBuilder text = new StringBuilder();
			for (int i = 1; i <= count; i++) {
				text.Append("From sender@example.com Mon Dec 14 10:00:00 2026\nFrom: sender@example.com\nTo: test@example.com\n");
				text.Append("Subject: message " + i + "\nDate: Mon, 14 Dec 2026 10:00:00 +0000\nMessage-Id: <" + i + "@example.com>\n\nBody " + i + "\n\n");
			}
			File.WriteAllText(path, text.ToString());
			return path;
		}

		// The messages of a folder on the local mail server, or null where there is no such folder.
		public static List<IMessageSummary> ServerFolder(string folder) {
			using (ImapClient client = new ImapClient()) {
				client.Connect(StringTable.GetString609(), int.Parse(StringTable.GetString600()), SecureSocketOptions.None);
				client.Authenticate("test", "secret");
				IMailFolder found;
				try {
					found = client.GetFolder(folder);
				} catch (FolderNotFoundException) {
					return null;
				}
				found.Open(FolderAccess.ReadOnly);
				return new List<IMessageSummary>(found.Fetch(0, -1, MessageSummaryItems.Envelope | MessageSummaryItems.Flags));
			}
		}
	}
}
