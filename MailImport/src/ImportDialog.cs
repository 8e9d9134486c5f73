/*
 * Logs in to an IMAP server on a separate thread, then uploads the messages of a list of mbox
 * files, each into a server folder built from its file name. OnConnectClicked checks the entered
 * credentials, and startUploading runs con_import_IMAP and login_IMAP on a new thread while
 * polling the GTK loop. On success, RunImportWithProgress starts a BackgroundWorker whose OnDoWork
 * calls ImportMessages. Threads share plain fields: connected, connectError and statusText for
 * login; lastStatus, Percentage and currentName for progress, which the UI loop copies into
 * widgets; bStop and bCancel, set by buttons, end the message loop. Each message is saved as an
 * EML file and appended to the selected server folder.
 */
namespace MailImport
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Threading;
	using System.Diagnostics;
	using System.ComponentModel;
	using Aspose.Email.Mapi;
	using Aspose.Email;
	using Aspose.Email.Clients;
	using Aspose.Email.Clients.Imap;
	using Aspose.Email.Storage.Mbox;
	using App.Strings;
	
	
	public partial class ImportDialog : Gtk.Dialog
	{
		/// <summary>
		/// Written by the login thread and read by the polling loop in startUploading; it decides
		/// whether the import starts.
		/// </summary>
		private bool connected;
		private Gtk.TreeView folderView;
		private bool importing;
		private ImapClient imapClient;
		/// <summary>
		/// The mbox files to import; RunImportWithProgress does nothing when this is null or empty.
		/// </summary>
		private List<ImportItem> mailItems;
		/// <summary>
		/// Scratch directory for EML files; ImportMessages deletes it before each mbox, and
		/// executeFile recreates it or falls back to the temp path when it is empty.
		/// </summary>
		private string saveDirectory;
		private string folderName;
		public string userName;
		public string password;
		public string host;
		public string securityMode = StringTable.GetString599();
		public string port = StringTable.GetString600();
		/// <summary>
		/// Empty means no error; the login thread writes a message here to end the wait in
		/// startUploading.
		/// </summary>
		public string connectError = StringTable.GetString3();
		/// <summary>
		/// Progress text written by the login thread and shown by the polling loop.
		/// </summary>
		public string statusText = StringTable.GetString3();
		public string inboxName = StringTable.GetString3();
		private string currentPath = StringTable.GetString3();
		private string currentName = StringTable.GetString3();
		private string mboxPath = StringTable.GetString3();
		private BackgroundWorker backgroundWorker;
		MboxrdStorageReader reader;
		private bool bRunning;
		private string lastStatus;
		/// <summary>
		/// Value from 0 to 100 set by ReportProgress on the worker thread and copied into the
		/// progress bar by the UI loop.
		/// </summary>
		private int Percentage;
		/// <summary>
		/// Set by the first close click; ImportMessages checks it before each file and each
		/// message, and nothing in this code clears it.
		/// </summary>
		private bool bCancel;
		/// <summary>
		/// Ends only the current mbox file's message loop, because ImportMessages resets it to
		/// false before each file.
		/// </summary>
		private bool bStop;
		public ImapFolderInfo selectedFolder;
		private ImapFolderInfoCollection folders;
		private Gtk.VBox vbox1;
		private Gtk.VBox vboxTop;
		private Gtk.Image imageHeader;
		private Gtk.HSeparator hseparator1;
		private Gtk.HBox hbox7;
		private Gtk.Label label1;
		private Gtk.Label labelAlert;
		private Gtk.Label labelStatus;
		private Gtk.HBox hboxUsername;
		private Gtk.Label label2;
		private Gtk.Entry entryUsername;
		private Gtk.Label label3;
		private Gtk.HSeparator hseparator2;
		private Gtk.HBox hboxPassword;
		private Gtk.Label label4;
		private Gtk.Entry entryPassword;
		private Gtk.Label label5;
		private Gtk.HSeparator hseparator3;
		private Gtk.HBox hbox5;
		private Gtk.Label label6;
		private Gtk.Button btnAdvancedSetting;
		private Gtk.VSeparator vseparator1;
		private Gtk.Button btnTest;
		private Gtk.HSeparator hseparator4;
		private Gtk.Image imageConnecting;
		private Gtk.HSeparator hseparator5;
		private Gtk.Frame frame4;
		private Gtk.Alignment GtkAlignment;
		private Gtk.VBox vbox2;
		private Gtk.HBox hbox3;
		private Gtk.Label lblProgress;
		private Gtk.VSeparator vseparator2;
		private Gtk.Label progresslblprogress;
		private Gtk.HSeparator hseparator6;
		private Gtk.HBox hbox8;
		private Gtk.Label label10;
		private Gtk.HSeparator hseparator7;
		private Gtk.ProgressBar progressBar;
		private Gtk.HButtonBox hbuttonbox1;
		private Gtk.Button btnStop;
		private Gtk.Label label9;
		private Gtk.Button btnCancel;
		
		public void SetConnected(bool value) {
			this.connected = value;
		}
		public bool IsConnected() {
			return this.connected;
		}
		public void SetFolderView(Gtk.TreeView value) {
			this.folderView = value;
		}
		public Gtk.TreeView GetFolderView() {
			return this.folderView;
		}
		public void SetImporting(bool value) {
			this.importing = value;
		}
		public bool IsImporting() {
			return this.importing;
		}
		public void SetImapClient(ImapClient value) {
			this.imapClient = value;
		}
		public ImapClient GetImapClient() {
			return this.imapClient;
		}
		public void SetMailItems(List<ImportItem> value) {
			this.mailItems = value;
		}
		public List<ImportItem> GetMailItems() {
			return this.mailItems;
		}
		public void SetSaveDirectory(string value) {
			this.saveDirectory = value;
		}
		public string GetSaveDirectory() {
			return this.saveDirectory;
		}
		public void SetFolderName(string value) {
			this.folderName = value;
		}
		public string GetFolderName() {
			return this.folderName;
		}
		public void SetLastStatus(string value) {
			this.lastStatus = value;
		}
		public string GetLastStatus() {
			return this.lastStatus;
		}
		public void SetFolders(ImapFolderInfoCollection value) {
			this.folders = value;
		}
		public ImapFolderInfoCollection GetFolders() {
			return this.folders;
		}
		public ImportDialog(Gtk.Window parent) {
			// Build must run first, because the lines after it use the widgets it creates.
			this.Build();
			this.TransientFor = parent;
			SetImporting(true);
			this.SetConnected(false);
			Title = StringTable.GetString601();
			ModifyBg(Gtk.StateType.Normal, new Gdk.Color(255, 255, 255));
			label10.ModifyFg(Gtk.StateType.Normal, new Gdk.Color(8, 69, 212));
			labelAlert.ModifyFg(Gtk.StateType.Normal, new Gdk.Color(255, 0, 0));
			labelAlert.Text = StringTable.GetString547();
			vbox1.ModifyBg(Gtk.StateType.Normal, new Gdk.Color(66, 135, 245));
		}
		/// <summary>
		/// Builds a short hexadecimal id from a new Guid
		/// </summary>
		public string CreateUniqueId()
		{
			// The four 32-bit words of the Guid are XORed into one value, so words 0x1, 0x2, 0x4
			// and 0x8 give 0xF; different Guids can fold to the same value.
			byte[] b=Guid.NewGuid().ToByteArray();
			uint i=BitConverter.ToUInt32(b,0)^BitConverter.ToUInt32(b,4)^BitConverter.ToUInt32(b,8)^BitConverter.ToUInt32(b,12);
			return i.ToString(StringTable.GetString488());
		}
		/// <summary>
		/// Splits the relative path on two separators from the string table and drops empty pieces,
		/// so leading, trailing or doubled separators add nothing.
		/// </summary>
		private string combinePath(string basePath, string relativePath)
		{
			string result = basePath;
			try
			{
				foreach (string text in relativePath.Split(new string[]
				{
					StringTable.GetString422(),
					StringTable.GetString14()
				}, StringSplitOptions.None))
				{
					if (!string.IsNullOrEmpty(text))
					{
						// For base "b" and pieces "x" and "y", the result is b, then b/x, then
						// b/x/y in the platform's form.
						result = System.IO.Path.Combine(result, text);
					}
				}
			}
			catch
			{
			}
			// If an exception occurs, the path built up to that point is returned.
			return result;
		}
		
		/// <summary>
		/// Creates each missing level in turn, so a parent exists before its child, and then
		/// returns the info for the full folder, or null when there is no client or every attempt
		/// fails.
		/// </summary>
		private ImapFolderInfo mkFolder(string folderPath, string parentName)
		{
			try
			{
				ImapFolderInfo imapFolderInfo = null;
				if (this.GetImapClient() != null)
				{
					string[] levels = folderPath.Split(new string[]
					{
						StringTable.GetString422(),
						StringTable.GetString14()
					}, StringSplitOptions.None);
					string path = StringTable.GetString3();
					string fullname = StringTable.GetString3();
					foreach (string level in levels)
					{
						try
						{
							if (!string.IsNullOrEmpty(level))
							{
								path = this.combinePath(path, level);
								// Local separators become the server delimiter; with '/' locally
								// and '.' on the server, "Root/Sub" becomes "Root.Sub".
								fullname = path.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), this.GetImapClient().Delimiter.ToString());
								if (!string.IsNullOrEmpty(fullname) && !this.GetImapClient().ExistFolder(fullname))
								{
									this.GetImapClient().CreateFolder(fullname);
								}
							}
						}
						catch
						{
						}
					}
					fullname = path.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), this.GetImapClient().Delimiter.ToString());
					if (this.GetImapClient().ExistFolder(fullname))
					{
						imapFolderInfo = this.GetImapClient().GetFolderInfo(fullname);
					}
					else
					{
						try
						{
							this.GetImapClient().CreateFolder(fullname);
							imapFolderInfo = this.GetImapClient().GetFolderInfo(fullname);
						}
						catch
						{
						}
						if (imapFolderInfo != null)
						{
							// Only a newly created folder is reported, at 0 percent.
							this.ReportProgress(0, 100, imapFolderInfo.Name);
						}
					}
				}
				return imapFolderInfo;
			}
			catch (Exception ex)
			{
				this.ReportProgress(0, 100, ex.Message);
				return null;
			}
		}
		
		/// <summary>
		/// When mkFolder gives null, it falls back to a fixed folder name from the string table,
		/// and it returns null if that lookup fails too.
		/// </summary>
		private ImapFolderInfo repairFolderToUpload(string folderPath, string parentName)
		{
			ImapFolderInfo result = null;
			try
			{
				result = this.mkFolder(folderPath, parentName);
				try
				{
					if (result == null)
					{
						result = this.GetImapClient().GetFolderInfo(StringTable.GetString455());
					}
				}
				catch
				{
				}
			}
			catch (Exception)
			{
			}
			return result;
		}
		
		public void ShowMessage(string message)
		{
			Gtk.MessageDialog messageDialog=null;
			messageDialog=new Gtk.MessageDialog(this,
			                                    Gtk.DialogFlags.DestroyWithParent,
			                                    Gtk.MessageType.Warning,
			                                    Gtk.ButtonsType.Close, 
			                                    message);
			
			// Run blocks until the user closes the warning, and Destroy then frees it.
			messageDialog.Run();
			messageDialog.Destroy();
		}
		
		private void startUploading(string userName, string password, string host, string securityMode, string port)
		{
			// These public fields carry the arguments to con_import_IMAP, which takes no
			// parameters.
			this.userName = userName;
			this.password = password;
			this.host = host;
			this.securityMode = securityMode;
			this.port = port;
			this.SetConnected(false);
			// The error of an earlier attempt is cleared before the thread starts, so it cannot end
			// the wait at once.
			connectError = StringTable.GetString3();
			new Thread(new ThreadStart(this.con_import_IMAP)).Start();
			// This polls on the UI thread until the login thread sets the connected flag or writes
			// an error, handling the pending GTK events between polls so the dialog keeps redrawing.
			// If neither ever happens, the loop never ends, because there is no timeout.
			while (!this.IsConnected())
			{
				if (!string.IsNullOrEmpty(connectError))
				{
					label10.Text = connectError;
					break;
				}
				else
				{
					label10.Text = statusText;
					while (GLib.MainContext.Pending())
					{
						GLib.MainContext.Iteration();
					}
					Thread.Sleep(50);
				}
			}
			// The status text is shown again here, so the final login message replaces the last
			// one shown by the poll.
			if (this.IsConnected())
			{
				label10.Text = statusText;
			}
		}
		
		/// <summary>
		/// The message is saved under a unique name and appended to the client's current folder,
		/// which ImportMessages selected beforehand; the file stays there until the next
		/// DeleteDirectory call.
		/// </summary>
		private void executeFile(MapiMessage mapiMessage)
		{
			try
			{
				if(mapiMessage!=null)
				{
					if(string.IsNullOrEmpty(GetSaveDirectory()))
					{
						SetSaveDirectory(System.IO.Path.GetTempPath());
					}
					
					if(!Directory.Exists(GetSaveDirectory()))
					{
						Directory.CreateDirectory(GetSaveDirectory());
					}
						
					string path=combinePath(GetSaveDirectory(),
					                        StringTable.GetString485()+CreateUniqueId()+StringTable.GetString57());
					
					mapiMessage.Save(path,SaveOptions.DefaultEml);
					try
					{
						// A failed append is ignored, so one bad message does not stop the file.
						GetImapClient().AppendMessage(GetImapClient().CurrentFolder.Name,path);
					}
					catch(Exception)
					{
					}
				}
			}
			catch(Exception)
			{
			}
		}
		
		/// <summary>
		/// Gives true when column 0 matches a string-table value, and also when there is no model
		/// or reading the row throws.
		/// </summary>
		private bool canExport(Gtk.TreeIter iter)
		{
			bool result = true;
			try
			{
				if(this.GetFolderView().Model!=null)
				{
					if(this.GetFolderView().Model.GetValue(iter, 0).ToString() == StringTable.GetString478())
					{
						result = true;
					}
					else
					{
						result = false;
					}
				}
			}
			catch
			{
				result = true;
			}
			return result;
		}
		
		/// <summary>
		/// Runs on the worker thread: for each mbox file it prepares a server folder and then
		/// converts and uploads its messages one by one, reporting progress for each.
		/// </summary>
		public void ImportMessages()
		{
			if(!Directory.Exists(GetSaveDirectory()))
			{
 				Directory.CreateDirectory(GetSaveDirectory());
			}
			string rootFolder = StringTable.GetString602();
			if(GetMailItems()!=null){
				foreach (ImportItem current in GetMailItems())
				{
					if (this.bCancel)
					{
						return;
					}
					try
					{
						currentPath = mboxPath = current.GetFilePath();
						string pathToImport = current.GetFileName();
						currentName = pathToImport;
						// Removes the EML files of the previous mbox; executeFile creates the
						// directory again.
						DeleteDirectory(GetSaveDirectory(), true);
						bStop = false;
						string folderPath = this.combinePath(rootFolder, pathToImport);
						// The server folder path is the string-table root followed by the item's
						// file name.
						selectedFolder = this.repairFolderToUpload(folderPath, StringTable.GetString3());
						if (this.selectedFolder != null)
						{
							// The folder is selected before any upload, because executeFile
							// appends to whichever folder is current.
							this.GetImapClient().SelectFolder(this.selectedFolder.Name);
							this.GetImapClient().SubscribeFolder(this.GetImapClient().CurrentFolder.Name);
						}
						this.reader = new MboxrdStorageReader(this.mboxPath, true);
						if (this.reader != null)
						{
							int totalItemsCount = this.reader.GetTotalItemsCount();
							for (int j = 0; j < totalItemsCount; j++)
							{
								// && binds tighter than ||, so the loop ends on cancel, on stop,
								// or when the lower-case folder name differs from the string-table
								// value and j is above 29; in that last case at most 30 messages
								// (j 0 to 29) are read.
								if (this.bCancel || this.bStop || this.GetFolderName().ToLower() != StringTable.GetString480() && j > 29)
								{
									break;
								}
								try
								{
									MailMessage mailMessage = this.reader.ReadNextMessage();
									if (mailMessage != null)
									{
										MapiMessage mapiMessage = MapiMessage.FromMailMessage(mailMessage);
										if (mapiMessage != null)
										{
											// When no folder could be prepared, messages are still
											// read and reported but not uploaded.
											if (this.selectedFolder != null)
											{
												this.executeFile(mapiMessage);
											}
											if (mapiMessage.Subject != null)
											{
												this.SetLastStatus(StringTable.GetString446() + j.ToString() + StringTable.GetString14() + totalItemsCount.ToString() + StringTable.GetString481() + mapiMessage.Subject);
												this.ReportProgress(j, totalItemsCount, this.GetLastStatus());
											}
										}
									}
								}
								catch{}
							}
							// Frees the reader before the next file is opened.
							this.reader.Dispose();
						}
					}
					catch{}
				}
			}
		}
		
		/// <summary>
		/// Runs on the thread started by startUploading; the old client is cleared first, so a
		/// failed login leaves only the client that login_IMAP created.
		/// </summary>
		private void con_import_IMAP()
		{
			try
			{
				this.SetImapClient(null);
				this.SetConnected(this.login_IMAP(this.userName, this.password, this.host, this.securityMode, this.port));
			}
			catch{}
		}
		
		/// <summary>
		/// Picks one of three status strings, checking cancellation first, then error, then
		/// success, and resets the labels on the UI side.
		/// </summary>
		private void ImportBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
		{
			try
			{
				this.bRunning = false;
				if (runWorkerCompletedEventArgs.Cancelled)
				{
					this.SetLastStatus(StringTable.GetString441());
					this.label10.Text = StringTable.GetString441();
				}
				else
				{
					if (runWorkerCompletedEventArgs.Error != null)
					{
						this.SetLastStatus(StringTable.GetString442());
						this.label10.Text = StringTable.GetString442();
					}
					else
					{
						this.SetLastStatus(StringTable.GetString443());
						this.label10.Text = StringTable.GetString443();
					}
				}
				this.progresslblprogress.Text = StringTable.GetString3();
				this.btnCancel.Label = StringTable.GetString440();
			}
			catch (Exception ex)
			{
				this.ReportProgress(0, 0, ex.Message);
			}
		}
		/// <summary>
		/// The percentage changes only when total is above 5; value 3 of total 12 gives 300/12 =
		/// 25, while a total of 5 leaves the old percentage in place.
		/// </summary>
		public void ReportProgress(int value, int total, string message)
		{
			try
			{
				if (total > 5)
				{
					this.Percentage = (int)Math.Round((double)(100 * value) / total);
				}
			}
			catch
			{
			}
			// The message is always stored, even when the percentage is kept.
			this.SetLastStatus(message);
		}
		
		/// <summary>
		/// this method connects to the given imap server
		/// </summary>
		private bool login_IMAP(string username, string password, string hostname, string security_type, string port_number)
		{
			this.SetConnected(false);
			try
			{
				this.SetImapClient(new ImapClient());
				this.GetImapClient().Host=hostname;
				this.GetImapClient().Username = username;
				this.GetImapClient().Password = password;
				// A port that is not a number makes int.Parse throw, which the outer handler turns
				// into connectError.
				this.GetImapClient().Port = int.Parse(port_number);
				// Each security string from the table picks one option; two of them both give
				// SSLImplicit, and any string not matched gives Auto.
				if (security_type == StringTable.GetString603())
				{
					this.GetImapClient().SecurityOptions = SecurityOptions.Auto;
				}
				else
				{
					if (security_type == StringTable.GetString604())
					{
						this.GetImapClient().SecurityOptions = SecurityOptions.None;
					}
					else
					{
						if (security_type == StringTable.GetString605())
						{
							this.GetImapClient().SecurityOptions = SecurityOptions.SSLImplicit;
						}
						else
						{
							if (security_type == StringTable.GetString606())
							{
								this.GetImapClient().SecurityOptions = SecurityOptions.SSLExplicit;
							}
							else
							{
								if (security_type == StringTable.GetString607())
								{
									this.GetImapClient().SecurityOptions = SecurityOptions.SSLImplicit;
								}
								else
								{
									this.GetImapClient().SecurityOptions = SecurityOptions.Auto;
								}
							}
						}
					}
				}
				try
				{
					statusText = StringTable.GetString608();
					// Listing folders is the first call that goes to the server, so connection and
					// login failures show up here.
					this.SetFolders(this.GetImapClient().ListFolders());
					// For two string-table hosts the inbox search is skipped; otherwise the last
					// folder whose lower-case name matches wins.
					if (hostname != StringTable.GetString609() && hostname != StringTable.GetString610())
					{
						if (this.GetFolders().Count > 0)
						{
							foreach (ImapFolderInfo current in this.GetFolders())
							{
								if (current.Name.ToLower() == StringTable.GetString611())
								{
									inboxName = current.Name;
								}
							}
						}
					}
					statusText = StringTable.GetString612();
					this.SetConnected(true);
				}
				catch (Exception ex)
				{
					// A non-empty connectError ends the polling loop in startUploading.
					connectError = StringTable.GetString613() + ex.Message;
					this.SetConnected(false);
					// On failure the string-table web link is opened through MainWindow.
					MainWindow.OpenWebLink(StringTable.GetString614());
				}
			}
			catch (Exception ex2)
			{
				connectError = StringTable.GetString613() + ex2.Message;
				this.SetConnected(false);
				MainWindow.OpenWebLink(StringTable.GetString614());
			}
			return this.IsConnected();
		}
		
		/// <summary>
		/// The entry fields are checked first; a blank user name or password shows a warning and
		/// stops before any network work.
		/// </summary>
		protected void OnConnectClicked(object sender, EventArgs e)
		{
			this.SetImporting(false);
			if (string.IsNullOrEmpty(this.entryUsername.Text))
			{
				this.ShowMessage(StringTable.GetString542());
				return;
			}
			if (string.IsNullOrEmpty(this.entryPassword.Text))
			{
				this.ShowMessage(StringTable.GetString543());
				return;
			}
			// A second click while connected only shows a status message.
			if (this.IsConnected())
			{
				label10.Text = StringTable.GetString615();
				return;
			}
			this.SetConnected(false);

			if (!this.IsConnected())
			{
				this.btnTest.Sensitive = false;
				label10.Text = StringTable.GetString616();
				// The host, security mode and port come from the string table; only the user name
				// and password come from the dialog.
				this.startUploading(this.entryUsername.Text, this.entryPassword.Text, StringTable.GetString609(), StringTable.GetString603(), StringTable.GetString600());
				if (this.IsConnected())
				{
					this.labelAlert.ModifyFg(Gtk.StateType.Normal, new Gdk.Color(24, 143, 89));
					this.labelAlert.Text = StringTable.GetString545();
					label10.Text = StringTable.GetString617();
					// The whole import runs inside this click handler, because
					// RunImportWithProgress returns only after the worker ends.
					this.RunImportWithProgress();
					return;
				}
				this.labelAlert.ModifyFg(Gtk.StateType.Normal, new Gdk.Color(255, 0, 0));
				this.labelAlert.Text = StringTable.GetString547();
				this.btnTest.Sensitive = true;
				if (!string.IsNullOrEmpty(this.connectError))
				{
					this.ShowMessage(this.connectError);
				}
			}
		}

		/// <summary>
		/// Starts the worker and keeps the UI thread in a loop that copies the shared progress
		/// fields into the widgets until the worker is no longer busy.
		/// </summary>
		public void RunImportWithProgress()
		{
			this.btnCancel.Label = StringTable.GetString439();
			if (this.GetMailItems() != null && this.GetMailItems().Count > 0)
			{
				this.entryUsername.Sensitive = false;
				this.entryPassword.Sensitive = false;
				// A new worker is made on each run, so handlers from an earlier run are not
				// attached to it.
				this.backgroundWorker=new BackgroundWorker();
				this.backgroundWorker.DoWork+=new DoWorkEventHandler(this.OnDoWork);
				this.backgroundWorker.RunWorkerCompleted+=new RunWorkerCompletedEventHandler(this.ImportBackgroundWorker_RunWorkerCompleted);
				this.backgroundWorker.WorkerReportsProgress = true;
				this.backgroundWorker.WorkerSupportsCancellation = true;
				if (!this.backgroundWorker.IsBusy)
				{
					this.backgroundWorker.RunWorkerAsync();
				}
				// The labels are only refreshed while lastStatus is non-empty; the GTK iteration
				// keeps the buttons responsive, so Stop and Close can set their flags.
				while (this.backgroundWorker.IsBusy)
				{
					if (!string.IsNullOrEmpty(this.GetLastStatus()))
					{
						// Long strings are cut to their first 80 characters so the labels keep their
						// width.
						if (this.GetLastStatus().Length > 80)
						{
							this.SetLastStatus(this.GetLastStatus().Substring(0, 80));
						}
						if (this.currentPath.Length > 80)
						{
							this.currentPath = this.currentPath.Substring(0, 80);
						}
						if (this.currentName.Length > 80)
						{
							this.currentName = this.currentName.Substring(0, 80);
						}
						this.label10.Text = this.GetLastStatus();
						this.progresslblprogress.Text = this.currentName;
						this.progressBar.Adjustment.Value = this.Percentage;
					}
					GLib.MainContext.Iteration();
				}
				// After an import the client is closed and replaced with a fresh, unconnected one and
				// the connected flag is cleared, so a new run has to log in again.
				this.GetImapClient().Dispose();
				this.SetImapClient(new ImapClient());
				this.SetConnected(false);
				this.labelAlert.Text = StringTable.GetString618();
				this.entryUsername.Sensitive = true;
				this.entryPassword.Sensitive = true;
				this.btnCancel.Label = StringTable.GetString440();
				this.progressBar.Adjustment.Value = 0d;
			}
		}
		
		/// <summary>
		/// Runs on the worker thread; bRunning is true for the length of the import and is cleared
		/// on both the normal and the failing path.
		/// </summary>
		public void OnDoWork(object sender, DoWorkEventArgs e)
		{
			this.bRunning = true;
			try
			{
				this.ReportProgress(0, 100, StringTable.GetString493());
				if (this.GetMailItems() != null)
				{
					try
					{
						this.ImportMessages();
					}
					catch
					{
						throw;
					}
				}
			}
			catch
			{
				// The error is handed on, so the worker's completion reports it.
				this.bRunning = false;
				throw;
			}
			this.bRunning = false;
		}
		
		/// <summary>
		/// Best-effort removal: it gives false only when the directory is missing or an outer call
		/// fails, and true even if some files could not be deleted.
		/// </summary>
		public static bool DeleteDirectory(string path, bool recursive)
		{
			try
			{
				if (!Directory.Exists(path))
				{
					return false;
				}
				try
				{
					foreach (string file in Directory.GetFiles(path))
					{
						try
						{
							File.Delete(file);
						}
						catch
						{
						}
					}
				}
				catch
				{
				}
				// Subdirectories are emptied first, so that the final non-recursive delete can
				// succeed.
				if (recursive)
				{
					try
					{
						foreach (string directory in Directory.GetDirectories(path))
						{
							try
							{
								DeleteDirectory(directory, recursive);
							}
							catch
							{
							}
						}
					}
					catch
					{
					}
				}
				try
				{
					// Directory.Delete without the recursive flag fails on a directory that is not
					// empty, and that failure is ignored.
					Directory.Delete(path);
				}
				catch
				{
				}
			}
			catch
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Only the current mbox is skipped; the next file resets the flag and continues.
		/// </summary>
		protected void OnStopClicked(object sender, EventArgs e)
		{
			this.bStop = true;
		}
		
		protected void OnOpenLogClicked(object sender, EventArgs e)
		{
			MainWindow.OpenWebLink(StringTable.GetString614());
		}
		
		/// <summary>
		/// The first click only sets bCancel so the import loop ends; a later click waits 500 ms,
		/// then closes the dialog.
		/// </summary>
		protected void OnCloseClicked(object sender, EventArgs e)
		{
			if (this.bCancel)
			{
				Thread.Sleep(500);
				this.OnClose();
			}
			if (!this.bCancel)
			{
				this.bCancel = true;
			}
		}
	}
}
