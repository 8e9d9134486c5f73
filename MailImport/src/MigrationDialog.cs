/*
 * Imports mbox archives into an Exchange mailbox through Exchange Web Services, driven from a GTK
 * dialog. The connect handler checks that a user name and password were entered. It then runs the
 * connection test on a separate thread while pumping the GTK main loop, and on success starts the
 * export at once. The export runs on a BackgroundWorker: for each selected ImportItem it opens the
 * archive and finds or creates the matching folder path under the mailbox root. It then uploads
 * each message as MIME content, using a temporary EML file under OutputDirectory. The worker and
 * the GTK thread share plain fields (prog, StatusText, _currentName, Connected, _message, stop,
 * isCancelled), which the GTK thread polls in busy loops instead of receiving callbacks.
 */
using System;
using System.IO;
using Gtk;
using System.Threading;
using System.Collections.Generic;
using Gdk;
using Microsoft.Exchange.WebServices.Data;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Mbox;
using Aspose.Email;
using System.ComponentModel;
using App.Strings;

namespace MailImport
{
	public partial class MigrationDialog : Gtk.Dialog
	{
		/// <summary>
		/// Tree whose model IsSkipFolder reads; it is set from outside through FolderTree.
		/// </summary>
		TreeView _view;
		bool _connected = false;
		/// <summary>
		/// Archives to import, one ImportItem per mbox file; when null or empty, StartExport does
		/// nothing beyond relabelling the close button.
		/// </summary>
		List<ImportItem> _selected;
		/// <summary>
		/// Scratch directory for the EML files that AddMail writes and deletes again;
		/// ImportMailboxes wipes it at the start of each archive.
		/// </summary>
		string _outputDirectory;
		string _mailboxName;
		bool _ready;
		/// <summary>
		/// Compared against the same table string it starts with in AttemptExchangeConnection;
		/// while the two match, the fixed service URL branch is used instead of one built from
		/// _serverAddress.
		/// </summary>
		string strRoot = StringTable.GetString119 ();
		/// <summary>
		/// Error text left by the connection thread; a non-empty value ends the wait loop in the
		/// four-argument AttemptExchangeConnection.
		/// </summary>
		string _message = StringTable.GetString3 ();
		/// <summary>
		/// _userName, _password, _serverVersion and _serverAddress carry the arguments of the
		/// four-argument AttemptExchangeConnection to the thread entry, which takes no parameters.
		/// </summary>
		string _userName = StringTable.GetString3 ();
		string _password = StringTable.GetString3 ();
		string _serverVersion = StringTable.GetString3 ();
		string _serverAddress = StringTable.GetString3 ();
		/// <summary>
		/// Name of the archive being imported, written by the worker and copied into lblPath by the
		/// polling loop in StartExport.
		/// </summary>
		string _currentName = StringTable.GetString3 ();
		string _currentPath = StringTable.GetString3 ();
		/// <summary>
		/// Path of the archive being read; it is passed to the mbox reader's constructor.
		/// </summary>
		string _mboxPath = StringTable.GetString3 ();
		public bool Connected {
			get { return _connected; }
			set { _connected = value; }
		}
		public TreeView FolderTree {
			get { return _view; }
			set { _view = value; }
		}
		public List<ImportItem> Items {
			get { return _selected; }
			set { _selected = value; }
		}
		public string OutputDirectory {
			get { return _outputDirectory; }
			set { _outputDirectory = value; }
		}
		public string MailboxName {
			get { return _mailboxName; }
			set { _mailboxName = value; }
		}
		public bool Ready {
			get { return _ready; }
			set { _ready = value; }
		}
		public string StatusText {
			get { return _statusText; }
			set { _statusText = value; }
		}
		/// <summary>
		/// Created anew on each StartExport call; StartExport's loop waits on its IsBusy flag.
		/// </summary>
		BackgroundWorker worker;
		string _statusText;
		/// <summary>
		/// Percentage from 0 to 100, written by ReportProgress on the worker thread and copied into
		/// the progress bar by StartExport's loop.
		/// </summary>
		int prog = 0;
		bool isRunning = false;
		/// <summary>
		/// Set by the cancel button; it ends the current archive's message loop, and
		/// ImportMailboxes sets it back to false before the next archive.
		/// </summary>
		bool stop = false;
		/// <summary>
		/// Set by the first click on the close button; it stops the whole run, checked before each
		/// archive and before each message.
		/// </summary>
		bool isCancelled = false;
		Aspose.Email.Storage.Mbox.MboxrdStorageReader reader =null;
		/// <summary>
		/// Exchange folder that receives the messages of the current archive; it is reassigned for
		/// every archive and may be null, in which case messages are read but not uploaded.
		/// </summary>
		Microsoft.Exchange.WebServices.Data.Folder _ParentFolder=null;
		/// <summary>
		/// These four folders are bound lazily to the mailbox's well-known Contacts, Calendar,
		/// Tasks and Notes folders on first use, and then reused by every later add.
		/// </summary>
		Microsoft.Exchange.WebServices.Data.Folder _ParentCONTACTSFolder=null;
		Microsoft.Exchange.WebServices.Data.Folder _ParentCALENDARFolder = null;
		Microsoft.Exchange.WebServices.Data.Folder _ParentTASKSFolder = null;
		Microsoft.Exchange.WebServices.Data.Folder _ParentNOTESFolder = null;
		private Gtk.VBox vbox1;
		private Gtk.Image imageLogo;
		private Gtk.VBox vbox2;
		private Gtk.HBox prgExchangeFolder;
		private Gtk.HSeparator hseparator1;
		private Gtk.HBox hbox1;
		private Gtk.Label label1;
		private Gtk.Label label2;
		private Gtk.Label lblStatus;
		private Gtk.VSeparator vseparator1;
		private Gtk.Label label3;
		private Gtk.HBox hboxUsername;
		private Gtk.Label lblUsername;
		private Gtk.Entry txtUsername;
		private Gtk.Label label4;
		private Gtk.HSeparator hseparator2;
		private Gtk.HBox hboxPassword;
		private Gtk.Label lblPassword;
		private Gtk.Entry txtPassword;
		private Gtk.Label label5;
		private Gtk.HSeparator hseparator3;
		private Gtk.HBox hboxTarget;
		private Gtk.Label label6;
		private Gtk.Label label7;
		private Gtk.CheckButton checkbutton1;
		private Gtk.CheckButton checkbutton2;
		private Gtk.CheckButton checkbutton3;
		private Gtk.CheckButton checkbutton4;
		private Gtk.CheckButton checkbutton5;
		private Gtk.HSeparator hseparator4;
		private Gtk.HBox hbox2;
		private Gtk.Label label8;
		private Gtk.Label label9;
		private Gtk.Button btnConnect;
		private Gtk.HSeparator hseparator5;
		private Gtk.Image image1;
		private Gtk.HSeparator hseparator6;
		private Gtk.Frame frame1;
		private Gtk.Alignment alignment1;
		private Gtk.VBox vbox3;
		private Gtk.HBox hbox3;
		private Gtk.Label label10;
		private Gtk.VSeparator vseparator2;
		private Gtk.Label lblPath;
		private Gtk.HSeparator hseparator7;
		private Gtk.HBox hbox4;
		private Gtk.Label lblInfo;
		private Gtk.HSeparator hseparator8;
		private Gtk.ProgressBar progressbar1;
		private Gtk.HButtonBox hbuttonbox1;
		private Gtk.Button buttonCancel;
		private Gtk.Label label11;
		private Gtk.Button btnClose;
		/// <summary>
		/// Replaced on every connect attempt, first by OnConnectClicked and then by the connection
		/// thread, so other code should read it only after Connected is true.
		/// </summary>
		public ExchangeService Service = new ExchangeService();

		/// <summary>
		/// Sets up the widgets, keeps the dialog above root, and starts in the not-connected state
		/// with the folder row insensitive.
		/// </summary>
		public MigrationDialog(Gtk.Window root)
		{
			// Build creates the widget fields listed above, so it must run before any of them is
			// touched.
			this.Build ();
			this.TransientFor = root;
			Ready = true;
			Connected = false;
			this.prgExchangeFolder.Sensitive = false;
			Title = StringTable.GetString434 ();
			// The dialog gets a white background, the info label blue text and the status label
			// red text; OnConnectClicked later switches the status colour between green and red.
			base.ModifyBg (Gtk.StateType.Normal, new Gdk.Color(255, 255, 255));
			this.lblInfo.ModifyFg (Gtk.StateType.Normal, new Gdk.Color (8, 69, 212));
			this.lblStatus.ModifyFg (Gtk.StateType.Normal, new Gdk.Color(255,0,0));
		}

		/// <summary>
		/// Shows v in a modal warning box; Run blocks until the user closes it, and Destroy then
		/// frees the box.
		/// </summary>
		public void ShowMessage(string v)	
		{
			MessageDialog d = new MessageDialog(this, 
				Gtk.DialogFlags.DestroyWithParent, 
				Gtk.MessageType.Warning, 
				Gtk.ButtonsType.Close, 
				v);			
			d.Run();
			d.Destroy();			
		}
		/// <summary>
		/// Appends each non-empty segment of strPath to basePath with Path.Combine, splitting on
		/// two separator strings from the table. For instance, a path made of "a", two separators
		/// and "b" splits into "a", "" and "b"; the empty segment is skipped, giving basePath, a
		/// and b joined with the platform separator.
		/// </summary>
		private string CombinePath(string basePath, string strPath)
		{
			string path=basePath;
			try
			{
				// A null strPath or a segment that Path.Combine rejects throws here or in the
				// loop; the catch then returns whatever was combined up to that point, which is
				// basePath alone for a null strPath.
				string [] paths=strPath.Split(new string[] {StringTable.GetString422(),StringTable.GetString14()},StringSplitOptions.None);
				foreach(string str in  paths)
				{
					if(!string.IsNullOrEmpty(str))
					{
						path=System.IO.Path.Combine(path,str);
					}
				}
			}catch{}
			return path;
		}
		/// <summary>
		/// A second click after a successful connection only shows a message. Otherwise the input
		/// is checked, the connection is tried while this handler waits, and on success the export
		/// runs inside this same click.
		/// </summary>
		protected void OnConnectClicked (object sender, EventArgs e)
		{		
			if(Connected)
			{
				this.ShowMessage(StringTable.GetString541());
				return;
			}
			else
			{
				// A fresh service is created before the field checks, so a click rejected for an
				// empty field still discards the previous service object.
				Service = new ExchangeService();
				Ready = false;
				if(string.IsNullOrEmpty(txtUsername.Text ))
				{
					this.ShowMessage(StringTable.GetString542());
					return;
				}
				if(string.IsNullOrEmpty(txtPassword.Text ))
				{
					this.ShowMessage(StringTable.GetString543());
					return;
				}
				Connected = false;
				lblInfo.Text=StringTable.GetString544();			
				if(!Connected)
				{
					// The server version and address are both passed as the same table string; the
					// connection thread only uses them when strRoot no longer matches its start
					// value.
					this.AttemptExchangeConnection(txtUsername.Text ,txtPassword.Text,StringTable.GetString3(),StringTable.GetString3());
					// Connected is read here only after AttemptExchangeConnection has returned,
					// and it has returned only once the thread set Connected or left an error
					// text.
					if(Connected)
					{
						lblStatus.ModifyFg (Gtk.StateType.Normal, new Gdk.Color(24,143,89));
						lblStatus.Text =StringTable.GetString545();
						lblInfo.Text = StringTable.GetString546();
						StartExport ();
					}
					else
					{
						lblStatus.ModifyFg (Gtk.StateType.Normal, new Gdk.Color(255,0,0));
						lblStatus.Text = StringTable.GetString547();
						this.ShowMessage(StringTable.GetString548());
					}
				}
			}
		}
		/// <summary>
		/// Runs the import on a BackgroundWorker and keeps the GTK thread inside this method until
		/// the worker finishes. Meanwhile the method copies the shared progress fields into the
		/// labels and the progress bar, and runs the main loop so the dialog stays responsive. The
		/// connection and target inputs stay insensitive for that time and are re-enabled
		/// afterwards.
		/// </summary>
		public void StartExport() {					
			btnClose.Label = StringTable.GetString439();
			// With no items, only the close button label changes and no worker is started.
			if(Items!=null && Items.Count>0)
			{
				this.btnConnect.Sensitive =false;
				this.hboxTarget.Sensitive =false;
				hboxUsername.Sensitive =false;
				hboxPassword.Sensitive =false;
				// A new worker is made per run, so handlers do not pile up on an old instance from
				// an earlier export.
				worker=	new BackgroundWorker ();
				worker.DoWork +=new DoWorkEventHandler (RunExport);
				worker.RunWorkerCompleted +=new RunWorkerCompletedEventHandler (Worker_RunWorkerCompleted);
				worker.WorkerReportsProgress = true;
				worker.WorkerSupportsCancellation = true;
				if(!worker.IsBusy)
				{
					worker.RunWorkerAsync ();
				}
				// The labels are refreshed on each pass only while StatusText is non-empty; each
				// GLib iteration lets GTK process pending events, including the cancel and close
				// clicks that set stop and isCancelled.
				while(worker.IsBusy)
				{
					if(!string.IsNullOrEmpty(StatusText))
					{
						// Status, path and name are cut to 80 characters so long subjects or paths
						// do not widen the dialog; the shortened text is written back into the
						// shared fields.
						if(StatusText.Length> 80)
						{
							StatusText = StatusText.Substring(0, 80);
						}
						if(_currentPath.Length > 80)
						{
							_currentPath=_currentPath.Substring(0, 80);
						}
						if(_currentName.Length > 80)
						{
							_currentName=_currentName.Substring(0, 80);
						}
						lblInfo.Text = StatusText;
					
						lblPath.Text =_currentName;
						progressbar1.Adjustment.Value = prog;
					}
					GLib.MainContext.Iteration();
				}
				// Restores the inputs and resets the bar once the worker is no longer busy,
				// whether the run ended normally, was stopped or failed.
				this.btnConnect.Sensitive =true;
				this.hboxTarget.Sensitive =true;
				hboxUsername.Sensitive =true;
				hboxPassword.Sensitive =true;
				btnClose.Label = StringTable.GetString440();
				progressbar1.Adjustment.Value = 0;
			}
		}
		/// <summary>
		/// isRunning is true only while the import runs. An exception is handed on, so the worker's
		/// completion reports the failure.
		/// </summary>
		public void RunExport(object sender, DoWorkEventArgs e)
		{
			isRunning = true;		
			try {
				// With count 100 the percentage is computed: 100 * 0 / 100 = 0, so the bar starts
				// empty.
				ReportProgress (0, 100, StringTable.GetString493 ());
				if(Items!=null)
					ImportMailboxes();
			} catch {
				isRunning = false;
				throw;
			}
			isRunning = false;
		}
		/// <summary>
		/// Removes the files, then, if recursive, the subdirectories, and finally the directory
		/// itself, ignoring each failure. It returns false only when the directory does not exist
		/// or the existence check throws. It returns true even when some deletions failed, and in
		/// that case the final non-recursive Directory.Delete fails silently because the directory
		/// is not empty.
		/// </summary>
		public static bool DeleteDirectory(string directoryPath, bool recursive) {
			try {
				if (!System.IO.Directory.Exists(directoryPath))			
					return false;
				try {
					foreach (string sFile in System.IO.Directory.GetFiles(directoryPath))				
					{
						try {
							System.IO.File.Delete(sFile);
						} catch {
						}
					}
				} catch {
				}
				// Each subdirectory goes through this same method, so nested files are removed
				// before their folder is deleted.
				if (recursive) {
					try {
						foreach (string sFolder in System.IO.Directory.GetDirectories(directoryPath)) {	
							try {
								DeleteDirectory(sFolder, recursive);
							} catch {
							}
						}
					} catch {
					}
				}
				try {
					System.IO.Directory.Delete(directoryPath);
				} catch {
				}
			} catch {
				return false;
			}
			// True means only that the walk ran, not that the directory is gone.
			return true;
		}
		/// <summary>
		/// Walks folderPath segment by segment from the mailbox's top-level message folder. At each
		/// level it reuses a child folder whose display name matches exactly, or creates one, and
		/// it returns the deepest folder reached. The folder class for created folders comes from
		/// folderType, mapped through table strings first. It returns null if binding the root or
		/// any step outside the per-segment catch fails.
		/// </summary>
		private Microsoft.Exchange.WebServices.Data.Folder PrepareTree(string folderPath, string folderType)
		{
			try
			{
			// Both backslash and slash count as separators; empty segments from doubled or leading
			// separators are skipped in the loop.
			string[] separator = folderPath.Split(new[] { '\\', '/' });
			
			// Each pair of accepted table values maps to one folder class string; any other input,
			// including the value ImportMailboxes passes, falls to the final default.
			if(folderType==StringTable.GetString463() || folderType==StringTable.GetString464())
				folderType=StringTable.GetString465();
			else if(folderType==StringTable.GetString466() || folderType==StringTable.GetString467())
				folderType=StringTable.GetString468();
			else if(folderType==StringTable.GetString452() || folderType==StringTable.GetString469())
				folderType=StringTable.GetString470();
			else if(folderType==StringTable.GetString453() || folderType==StringTable.GetString471())
				folderType=StringTable.GetString472();
			else if(folderType==StringTable.GetString473() || folderType==StringTable.GetString474())
				folderType=StringTable.GetString475();
			else 
				folderType=StringTable.GetString476();
			
			// The walk always starts at the root of the message folders, so folderPath is treated
			// as relative to it.
			Microsoft.Exchange.WebServices.Data.Folder parentFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(Service, WellKnownFolderName.MsgFolderRoot);
			foreach (string folder in separator)
					{
						if (!string.IsNullOrEmpty(folder))
						{
							if(Service!=null)
							{ 
								try
								{
							// Lists all direct children of the current level in one call, with a
							// page size of int.MaxValue.
							FindFoldersResults folderResults = Service.FindFolders(parentFolder.Id,new FolderView(int.MaxValue));
							bool isAdd=false;
							foreach (Microsoft.Exchange.WebServices.Data.Folder item in folderResults)
							{
								// The comparison is exact and case-sensitive, and the loop does
								// not stop at the first hit, so with duplicate names the last
								// listed folder wins.
								if (item.DisplayName == folder)
								{
									isAdd=true;	
									parentFolder = item;
								}
							}
							
							// Only segments with no matching child create a folder; later segments
							// are then looked up under the new folder.
							if (!isAdd)
							{
								// This fallback by segment name runs only when the class chosen
								// above equals StringTable.GetString3(). Once it assigns a class,
								// that class is kept for every later segment created in the same
								// walk.
								if(folderType==StringTable.GetString3())
								{
									if(folder==StringTable.GetString455())
										folderType=StringTable.GetString476();
									else if(folder==StringTable.GetString451())
										folderType=StringTable.GetString475();
									else if(folder==StringTable.GetString450())
										folderType=StringTable.GetString465();
									else if(folder==StringTable.GetString454())
										folderType=StringTable.GetString468();
									else if(folder==StringTable.GetString453())
										folderType=StringTable.GetString472();
									else if(folder==StringTable.GetString477())
										folderType=StringTable.GetString470();
									else
										folderType=StringTable.GetString476();
								}
								// The new folder is saved under the current parent and becomes the
								// parent for the next segment.
								Microsoft.Exchange.WebServices.Data.Folder newFolder = new Microsoft.Exchange.WebServices.Data.Folder(Service) { DisplayName = folder, FolderClass=folderType };
								newFolder.Save(parentFolder.Id);
								parentFolder = newFolder;
							}
							
							}
							catch
							{
							}
						}
						}
					} 
				// A failing segment is swallowed by its own catch, so parentFolder stays at the
				// last level that worked and later segments are looked up there.
				return parentFolder;
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Returns false only when the model exists and its first column at iter holds a value
		/// other than one table string. A null model, a match or any exception, such as an invalid
		/// iter, gives true.
		/// </summary>
		private bool IsSkipFolder(TreeIter iter)
		{
			bool res=true;
			try
				{
					if(this.FolderTree.Model!=null )
					{
						if(this.FolderTree.Model.GetValue(iter,0).ToString ()==StringTable.GetString478())
						{
							res=true;
						}
						else
						{
							res=false;
						}
					}
				}
				catch
				{
					res=true;
				} 
			return res;
		}
		/// <summary>
		/// Removes four table strings from TARGETPath and hands the rest to PrepareTree. It returns
		/// null for an empty result or a null Service. A null TARGETPath throws at the first
		/// Replace and is left to the caller.
		/// </summary>
		private Microsoft.Exchange.WebServices.Data.Folder setDestinationFolder(string TARGETPath, string folderType)
		{
			Microsoft.Exchange.WebServices.Data.Folder DestinationFolder = null;
			// Each Replace swaps every occurrence of a table string for StringTable.GetString3(),
			// so the removals apply in this order.
			TARGETPath = TARGETPath.Replace(StringTable.GetString459(),StringTable.GetString3());
			TARGETPath = TARGETPath.Replace(StringTable.GetString460(),StringTable.GetString3());
			TARGETPath = TARGETPath.Replace(StringTable.GetString461(),StringTable.GetString3());
			TARGETPath = TARGETPath.Replace(StringTable.GetString462(),StringTable.GetString3());
			if (!string.IsNullOrEmpty(TARGETPath))
			{
				if(Service!=null)
				{ 
					try
					{
						DestinationFolder=PrepareTree(TARGETPath, folderType);
						return DestinationFolder;
					}
					catch 
					{
						// The Inbox is used only when PrepareTree throws. PrepareTree catches its
						// own failures and returns null, and that null is passed on unchanged.
						DestinationFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(Service, WellKnownFolderName.Inbox);
						return DestinationFolder;
					}
				}
			}
			else
			{
				return DestinationFolder;
			}
			return DestinationFolder;
		}
		/// <summary>
		/// Copies a MAPI contact into a new EWS Contact and saves it in the mailbox's well-known
		/// Contacts folder. Each group of fields sits in its own try, and any exception in a group
		/// returns at once, so a contact is saved only when every group succeeds. Only non-empty
		/// source values are copied, which leaves the rest of the EWS contact unset.
		/// </summary>
		private void AddContact(Microsoft.Exchange.WebServices.Data.FolderId destination, Aspose.Email.Mapi.MapiContact item)
		{
			try
				{ 	
					// Bound once and cached, so later contacts skip the Bind round trip; a failed
					// Bind ends in the outer catch and nothing is saved.
					if(_ParentCONTACTSFolder==null)
					{
						_ParentCONTACTSFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(Service, WellKnownFolderName.Contacts);
					}
					Microsoft.Exchange.WebServices.Data.Contact temp = new Microsoft.Exchange.WebServices.Data.Contact(Service);
					PhysicalAddressEntry pae=new PhysicalAddressEntry();
					PhysicalAddressEntry pae2=new PhysicalAddressEntry();
					PhysicalAddressEntry pae3=new PhysicalAddressEntry();
					EmailAddress ema=new EmailAddress();  
					EmailAddress ema2=new EmailAddress(); 
					EmailAddress ema3=new EmailAddress(); 	
					//New DisplayName
					string strValue=item.NameInfo.DisplayName;
					if(!string.IsNullOrEmpty(strValue))
					{
						try
						{
							temp.DisplayName =strValue;
						}
						catch
						{
							return;
						}
					}
					//New NameInfo
					try
					{  
						// The file-as order is fixed to surname, comma, given name, whatever the
						// source contact specified.
						temp.GivenName=item.NameInfo.GivenName;
						temp.MiddleName=item.NameInfo.MiddleName;
						temp.Surname=item.NameInfo.Surname;
						temp.FileAsMapping=FileAsMapping.SurnameCommaGivenName;
					}
					catch 
					{
						return;
					}
					try
					{
						string strCompanyName=item.ProfessionalInfo.CompanyName;
						if(!string.IsNullOrEmpty(strCompanyName))
						{
							temp.CompanyName=strCompanyName;
						}
						string strDepartment=item.ProfessionalInfo.DepartmentName;
						if(!string.IsNullOrEmpty(strDepartment))
						{
							temp.Department=strDepartment;
						}
						string strManager=item.ProfessionalInfo.ManagerName;
						if(!string.IsNullOrEmpty(strManager))
						{
							temp.Manager=strManager;
						}
						string strOfficeLocation=item.ProfessionalInfo.OfficeLocation;
						if(!string.IsNullOrEmpty(strOfficeLocation))
						{
							temp.OfficeLocation=strOfficeLocation;
						}
						string strProfession=item.ProfessionalInfo.Profession;
						if(!string.IsNullOrEmpty(strProfession))
						{
							temp.Profession=strProfession;
						}
						string strTitle=item.ProfessionalInfo.Title;
						if(!string.IsNullOrEmpty(strTitle))
						{
							temp.JobTitle=strTitle;
						}
						string strAssistant=item.ProfessionalInfo.Assistant;
						if(!string.IsNullOrEmpty(strAssistant))
						{
							temp.AssistantName=strAssistant;
						}
						string strPersonal=item.PersonalInfo.PersonalHomePage;
						string strWEB=item.PersonalInfo.BusinessHomePage;
						if(!string.IsNullOrEmpty(strWEB))
						{
							temp.BusinessHomePage=strWEB;
						}
					
						string strSpouse=item.PersonalInfo.SpouseName;
						if(!string.IsNullOrEmpty(strSpouse))
						{
							temp.SpouseName=strSpouse;
						}
						//New PhysicalAddress	
						string haddress=item.PhysicalAddresses.HomeAddress.Address;
						// When both the Address and Street values are set, Street wins because it
						// is assigned last; the work and other addresses below follow the same
						// order.
						if(!string.IsNullOrEmpty(haddress))
						{
							pae2.Street=haddress;
						}
						string hcity=item.PhysicalAddresses.HomeAddress.City;
						if(!string.IsNullOrEmpty(hcity))
						{
							pae2.City=hcity;
						}
						string hcountry=item.PhysicalAddresses.HomeAddress.Country;
						if(!string.IsNullOrEmpty(hcountry))
						{
							pae2.CountryOrRegion=hcountry;
						}
						string hcountrycode=item.PhysicalAddresses.HomeAddress.CountryCode;
						if(!string.IsNullOrEmpty(hcountrycode) && string.IsNullOrEmpty(hcountry))
						{
							// The country code stands in for the country name only where no name is given.
							pae2.CountryOrRegion=hcountrycode;
						}
						string hpostcode=item.PhysicalAddresses.HomeAddress.PostalCode;
						if(!string.IsNullOrEmpty(hpostcode))
						{
							pae2.PostalCode=hpostcode;
						}
						string hpobox=item.PhysicalAddresses.HomeAddress.PostOfficeBox;
						string hstate=item.PhysicalAddresses.HomeAddress.StateOrProvince;
						if(!string.IsNullOrEmpty(hstate))
						{
							pae2.State=hstate;
						}
						string hstree=item.PhysicalAddresses.HomeAddress.Street;
						if(!string.IsNullOrEmpty(hstree))
						{
							pae2.Street=hstree;
						}
						
						
						string waddress=item.PhysicalAddresses.WorkAddress.Address;
						if(!string.IsNullOrEmpty(waddress))
						{
							pae.Street=waddress;
						}
						string wcity=item.PhysicalAddresses.WorkAddress.City;
						if(!string.IsNullOrEmpty(wcity))
						{
							pae.City=wcity;
						}
						string wcountry=item.PhysicalAddresses.WorkAddress.Country;
						if(!string.IsNullOrEmpty(wcountry))
						{
							pae.CountryOrRegion=wcountry;
						}
						string wcountrycode=item.PhysicalAddresses.WorkAddress.CountryCode;
						string wpostcode=item.PhysicalAddresses.WorkAddress.PostalCode;
						if(!string.IsNullOrEmpty(wpostcode))
						{
							pae.PostalCode=wpostcode;
						}
						string wpobox=item.PhysicalAddresses.WorkAddress.PostOfficeBox;
						string wstate=item.PhysicalAddresses.WorkAddress.StateOrProvince;
						if(!string.IsNullOrEmpty(wstate))
						{
							pae.State=wstate;
						}
						string wstree=item.PhysicalAddresses.WorkAddress.Street;
						if(!string.IsNullOrEmpty(wstree))
						{
							pae.Street=wstree;
						}
						
						string oaddress=item.PhysicalAddresses.OtherAddress.Address;
						if(!string.IsNullOrEmpty(oaddress))
						{
							pae3.Street=oaddress;
						}
						string ocity=item.PhysicalAddresses.OtherAddress.City;
						if(!string.IsNullOrEmpty(ocity))
						{
							pae3.City=ocity;
						}
						string ocountry=item.PhysicalAddresses.OtherAddress.Country;
						if(!string.IsNullOrEmpty(ocountry))
						{
							pae3.CountryOrRegion=ocountry;
						}
						string ocountrycode=item.PhysicalAddresses.OtherAddress.CountryCode;
						string opostcode=item.PhysicalAddresses.OtherAddress.PostalCode;
						if(!string.IsNullOrEmpty(opostcode))
						{
							pae3.PostalCode=opostcode;
						}
						string opobox=item.PhysicalAddresses.OtherAddress.PostOfficeBox;
						string ostate=item.PhysicalAddresses.OtherAddress.StateOrProvince;
						if(!string.IsNullOrEmpty(ostate))
						{
							pae3.State=ostate;
						}
						string ostree=item.PhysicalAddresses.OtherAddress.Street;
						if(!string.IsNullOrEmpty(ostree))
						{
							pae3.Street=ostree;
						}
						
						// All three address entries are stored even when every field was empty,
						// since each is created up front and assigned unconditionally.
						temp.PhysicalAddresses[PhysicalAddressKey.Home]=pae2;
						temp.PhysicalAddresses[PhysicalAddressKey.Business]=pae;
						temp.PhysicalAddresses[PhysicalAddressKey.Other]=pae3;

					}
					catch
					{
						return;
					}

					// An email slot is filled only when its display name or its address is
					// non-empty; empty entries are never written into EmailAddresses.
					try
					{
						
						//ELECTRONIC ADDRESSES
						//Email1
						bool isAdd=false;
						string ename=item.ElectronicAddresses.Email1.DisplayName;
						if(!string.IsNullOrEmpty(ename))
						{
							ema.Name = ename;
							isAdd=true;
						}
						string eaddress=item.ElectronicAddresses.Email1.EmailAddress;
						if(!string.IsNullOrEmpty(eaddress))
						{
							ema.Address = eaddress;
							isAdd=true;
						}
						
						//Email2
						bool isAdd2=false;
						string ename2=item.ElectronicAddresses.Email2.DisplayName;
						if(!string.IsNullOrEmpty(ename2))
						{
							ema2.Name = ename2;
							isAdd2=true;
						}
						
						string eaddress2=item.ElectronicAddresses.Email2.EmailAddress;
						if(!string.IsNullOrEmpty(eaddress2))
						{
							ema2.Address = eaddress2;
							isAdd2=true;
						}
						
						//Email3
						bool isAdd3=false;
						
						string ename3=item.ElectronicAddresses.Email3.DisplayName;
						if(!string.IsNullOrEmpty(ename3))
						{
							ema3.Name = ename3;
							isAdd3=true;
						}
						
						string eadress3=item.ElectronicAddresses.Email3.EmailAddress;
						if(!string.IsNullOrEmpty(eadress3))
						{
							ema3.Address = eadress3;
							isAdd3=true;
						}
						
						if(isAdd)
						{
							temp.EmailAddresses[EmailAddressKey.EmailAddress1] = ema;
						}
						if(isAdd2)
						{
							temp.EmailAddresses[EmailAddressKey.EmailAddress2] = ema2;
						}
						if(isAdd3)
						{
							temp.EmailAddresses[EmailAddressKey.EmailAddress3] = ema3;
						}
					}
					catch
					{
						return;
					}
					//TELEPHONES
					try
					{
						
						// Fax numbers come from the electronic addresses but are stored with the
						// telephone numbers, because the EWS contact keeps faxes under its phone
						// keys.
						string AssistantTelephoneNumber=item.Telephones.AssistantTelephoneNumber;
						if(!string.IsNullOrEmpty(AssistantTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.AssistantPhone]=AssistantTelephoneNumber;
						}
						string Business2TelephoneNumber=item.Telephones.Business2TelephoneNumber;
						if(!string.IsNullOrEmpty(Business2TelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.BusinessPhone2]=Business2TelephoneNumber;
						}
						string BusinessTelephoneNumber=item.Telephones.BusinessTelephoneNumber;
						if(!string.IsNullOrEmpty(BusinessTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.BusinessPhone]=BusinessTelephoneNumber;
						}
						string CallbackTelephoneNumber=item.Telephones.CallbackTelephoneNumber;
						if(!string.IsNullOrEmpty(CallbackTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.Callback]=CallbackTelephoneNumber;
						}
						
						string HomeFaxNumber=item.ElectronicAddresses.HomeFax.FaxNumber;
						if(!string.IsNullOrEmpty(HomeFaxNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.HomeFax]=HomeFaxNumber;
						}
						string BusinessFaxNumber=item.ElectronicAddresses.BusinessFax.FaxNumber;
						if(!string.IsNullOrEmpty(BusinessFaxNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.BusinessFax]=BusinessFaxNumber;
						}
						
						string CarTelephoneNumber =item.Telephones.CarTelephoneNumber;
						if(!string.IsNullOrEmpty(CarTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.CarPhone] =CarTelephoneNumber;
						}
						string CompanyMainTelephoneNumber=item.Telephones.CompanyMainTelephoneNumber;
						if(!string.IsNullOrEmpty(CompanyMainTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.CompanyMainPhone]=CompanyMainTelephoneNumber;
						}
						string Home2TelephoneNumber=item.Telephones.Home2TelephoneNumber;
						if(!string.IsNullOrEmpty(Home2TelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.HomePhone2]=Home2TelephoneNumber;
						}
						string HomeTelephoneNumber=item.Telephones.HomeTelephoneNumber;
						if(!string.IsNullOrEmpty(HomeTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.HomePhone]=HomeTelephoneNumber;
						}
						string IsdnNumber=item.Telephones.IsdnNumber;
						if(!string.IsNullOrEmpty(IsdnNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.Isdn]=IsdnNumber;
						}
						string MobileTelephoneNumber=item.Telephones.MobileTelephoneNumber;
						if(!string.IsNullOrEmpty(MobileTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.MobilePhone]=MobileTelephoneNumber;
						}
						string OtherTelephoneNumber=item.Telephones.OtherTelephoneNumber;
						if(!string.IsNullOrEmpty(OtherTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.OtherTelephone]=OtherTelephoneNumber;
						}
						string PagerTelephoneNumber=item.Telephones.PagerTelephoneNumber;
						if(!string.IsNullOrEmpty(PagerTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.Pager]=PagerTelephoneNumber;
						}
						string  PrimaryTelephoneNumber=item.Telephones.PrimaryTelephoneNumber;
						if(!string.IsNullOrEmpty(PrimaryTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.PrimaryPhone]=PrimaryTelephoneNumber;
						}
						string RadioTelephoneNumber=item.Telephones.RadioTelephoneNumber;
						if(!string.IsNullOrEmpty(RadioTelephoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.RadioPhone]=RadioTelephoneNumber;
						}
						string TelexNumber=item.Telephones.TelexNumber;
						if(!string.IsNullOrEmpty(TelexNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.Telex]=TelexNumber;
						}
						
						string TtyTddPhoneNumber=item.Telephones.TtyTddPhoneNumber;
						if(!string.IsNullOrEmpty(TtyTddPhoneNumber))
						{
							temp.PhoneNumbers[PhoneNumberKey.TtyTddPhone]=TtyTddPhoneNumber;
						}
						
						string Initials=item.NameInfo.Initials;
						if(!string.IsNullOrEmpty(Initials))
						{	
							temp.Initials=Initials;
						}
						
						string Nickname=item.NameInfo.Nickname;
						if(!string.IsNullOrEmpty(Nickname))
						{	
							temp.NickName=Nickname;
						}
						
						string Body=item.Body;
						if(!string.IsNullOrEmpty(Body))
						{	
							temp.Body=Body;
						}
					}
					catch
					{
						return;
					}
					try
                    {
						// Save goes to the cached Contacts folder, so every contact lands there.
						temp.Save(_ParentCONTACTSFolder.Id);
					}
					catch(Exception)
					{
						return;
					}
				}
				catch(Exception)
				{
			}
		}
		/// <summary>
		/// Copies a MAPI calendar item into a new EWS Appointment and saves it in the mailbox's
		/// well-known Calendar folder, bound once and cached. Unlike AddContact, a failure while
		/// copying fields does not stop the save, so a partly filled appointment may still be
		/// stored.
		/// </summary>
		private void AddCalendar(Microsoft.Exchange.WebServices.Data.FolderId destination,Aspose.Email.Mapi.MapiCalendar item)   
		{
			try
				{ 	
					if(_ParentCALENDARFolder==null)
					{
						_ParentCALENDARFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(Service, WellKnownFolderName.Calendar);
					}
					Microsoft.Exchange.WebServices.Data.Appointment temp = new Microsoft.Exchange.WebServices.Data.Appointment(Service);
					
					try
					{
					 // A null item skips all copying but still reaches the save below with an
					 // empty appointment.
					 if(item!=null)
					{
						temp.Body= item.Body ?? StringTable.GetString3 ();
						
                       // Attachments are read as a List; each one is added by file name and bytes,
                       // and one that fails is skipped, not the whole item.
                       if (item.Attachments != null && ((List<Aspose.Email.Mapi.MapiAttachment>) item.Attachments).Count >0) {
						foreach (Aspose.Email.Mapi.MapiAttachment attach in (List<Aspose.Email.Mapi.MapiAttachment>)item.Attachments) {
							try {
									temp.Attachments.AddFileAttachment(attach.FileName, attach.BinaryData);
							} catch {
								continue;
							}
						}
                       }
					
						// Start, subject, location and end are set only after the attachments, so
						// an exception such as a failed cast leaves them unset while the save
						// still runs.
						temp.Start= item.StartDate;
						temp.Subject=item.Subject ?? StringTable.GetString3 ();
						temp.Location= item.Location ?? StringTable.GetString3 (); 
						temp.End= item.EndDate;
					}
					}
					catch
					{
					}
					try {
						temp.Save(_ParentCALENDARFolder.Id);
					} catch (Exception) {
					}
				}
				catch(Exception)
				{
				}
		}	
		/// <summary>
		/// Stores a MAPI note as an EWS EmailMessage whose item class is set from a table string,
		/// saved in the mailbox's well-known Notes folder. Field failures are swallowed and the
		/// save is still tried.
		/// </summary>
		private void AddNote(Microsoft.Exchange.WebServices.Data.FolderId destination, Aspose.Email.Mapi.MapiNote item)   
		{
			try
				{ 	
					if(_ParentNOTESFolder==null)
					{
						_ParentNOTESFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(Service, WellKnownFolderName.Notes);
					}
					Microsoft.Exchange.WebServices.Data.EmailMessage temp = new Microsoft.Exchange.WebServices.Data.EmailMessage(Service);
					
					try
					{
						// The note body is sent as plain text.
						temp.Body = new Microsoft.Exchange.WebServices.Data.MessageBody(Microsoft.Exchange.WebServices.Data.BodyType.Text, item.Body);
						temp.ItemClass=StringTable.GetString486();
						temp.Subject=item.Subject;
					}catch
					{
					}
					try {
						temp.Save(_ParentNOTESFolder.Id);
					} catch (Exception) {
					}
				}
				catch(Exception)
				{
			}
		}
		/// <summary>
		/// Handles a task that arrives as a generic MAPI message by converting it with
		/// ToMapiMessageItem and casting the result to a task. The copy then follows the other
		/// overload and saves into the cached well-known Tasks folder.
		/// </summary>
		private void AddTask(Microsoft.Exchange.WebServices.Data.ExchangeService service, Microsoft.Exchange.WebServices.Data.FolderId destination, Aspose.Email.Mapi.MapiMessage item)
		{
			try
				{ 	
					if(_ParentTASKSFolder==null)
					{
						_ParentTASKSFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(Service, WellKnownFolderName.Tasks);
					}			
					Microsoft.Exchange.WebServices.Data.Task temp = new Microsoft.Exchange.WebServices.Data.Task(Service);
					// The cast sits outside the inner try, so a message that does not convert to a
					// task ends in the outer catch and nothing is saved.
					Aspose.Email.Mapi.MapiTask mapiTask = (Aspose.Email.Mapi.MapiTask)item.ToMapiMessageItem();	
					try
					{
						
						temp.Body =mapiTask.Body;
						if(((List<Aspose.Email.Mapi.MapiAttachment>) mapiTask.Attachments).Count > 0)
						{
							foreach (Aspose.Email.Mapi.MapiAttachment attach in (List<Aspose.Email.Mapi.MapiAttachment>) mapiTask.Attachments)
							{
								try
								{
									temp.Attachments.AddFileAttachment(attach.FileName, attach.BinaryData);
								}
								catch 
								{
									continue;
								}
							}
						}
						temp.StartDate=mapiTask.StartDate;
						temp.Subject=mapiTask.Subject;
						temp.DueDate=mapiTask.DueDate;
					}catch
					{
					}
					try {
						temp.Save(_ParentTASKSFolder.Id);
					} catch (Exception)
					{
					}
				}
				catch(Exception)
				{
			}
		}
		/// <summary>
		/// Copies a MAPI task into an EWS Task in the mailbox's well-known Tasks folder; copy
		/// failures are swallowed, and the save is still tried with whatever was set.
		/// </summary>
		private void AddTask(Microsoft.Exchange.WebServices.Data.FolderId destination, Aspose.Email.Mapi.MapiTask item)
		{
			try
				{ 	
					if(_ParentTASKSFolder==null)
					{
						_ParentTASKSFolder = Microsoft.Exchange.WebServices.Data.Folder.Bind(Service, WellKnownFolderName.Tasks);
					}
					Microsoft.Exchange.WebServices.Data.Task temp = new Microsoft.Exchange.WebServices.Data.Task(Service);
					try
					{
						temp.Body = item.Body;
						// Attachments are added one by one, and a failing one is skipped; start
						// date, subject and due date follow, so an earlier exception leaves them
						// unset.
						if(((List<Aspose.Email.Mapi.MapiAttachment>) item.Attachments).Count> 0)
						{
							foreach (Aspose.Email.Mapi.MapiAttachment attach in (List<Aspose.Email.Mapi.MapiAttachment>) item.Attachments)
							{
								try
								{
									temp.Attachments.AddFileAttachment(attach.FileName, attach.BinaryData);
								}
								catch 
								{
									continue;
								}
							}
						}
						temp.StartDate=item.StartDate;
						temp.Subject=item.Subject;
						temp.DueDate=item.DueDate;
					}catch
					{
					}
					try {
						temp.Save(_ParentTASKSFolder.Id);
					} catch (Exception)
					{
					}
				}
				catch(Exception)
				{
			}
		}
		/// <summary>
		/// Uploads one message as MIME. It writes the MAPI message to a uniquely named EML file in
		/// OutputDirectory, reads the bytes back into MimeContent, sets two extended properties and
		/// saves into destination. The temporary file is deleted only after a successful save.
		/// </summary>
		private void AddMail(Microsoft.Exchange.WebServices.Data.FolderId destination, Aspose.Email.Mapi.MapiMessage item)
		{
			try
				{ 	
					// ImportMailboxes deletes OutputDirectory at the start of each archive, so it
					// is recreated here before the first message is written.
					if(!System.IO.Directory.Exists(OutputDirectory))
					{
						System.IO.Directory.CreateDirectory(OutputDirectory);
					}
					// The file name is a table prefix, a random id and a table suffix, so messages
					// within one archive do not overwrite each other's files.
					string finalpath=OutputDirectory + System.IO.Path.DirectorySeparatorChar +StringTable.GetString485()  +CreateUniqueId()+StringTable.GetString57();
					item.Save(finalpath, SaveOptions.CreateSaveOptions(MailMessageSaveType.EmlFormat));
					Microsoft.Exchange.WebServices.Data.EmailMessage temp = new Microsoft.Exchange.WebServices.Data.EmailMessage(Service);
					// The file is read whole into one buffer sized from its length.
					using (System.IO.FileStream fs = new System.IO.FileStream(finalpath, FileMode.Open,FileAccess.Read))
					{
						byte[] mimeContent = new byte[fs.Length];
						int numBytesToRead = (int)fs.Length;
						int numBytesRead = 0;
						// Read may return fewer bytes than asked, so the loop continues from the
						// offset reached; a zero return ends it early, leaving the rest of the
						// buffer zero.
						while (numBytesToRead > 0)
						{
							int n = fs.Read(mimeContent, numBytesRead, numBytesToRead);
							if (n == 0)
							{
								break;
							}
							
							numBytesRead += n;
							numBytesToRead -= n;
						}
						temp.MimeContent = new Microsoft.Exchange.WebServices.Data.MimeContent(StringTable.GetString487(), mimeContent);
						fs.Close();
					}									
					// The property tagged as a system time gets the source message's delivery
					// time; the integer property is set to 1.
					ExtendedPropertyDefinition flag = new ExtendedPropertyDefinition(0x0E07, Microsoft.Exchange.WebServices.Data.MapiPropertyType.Integer);
					temp.SetExtendedProperty(new ExtendedPropertyDefinition(0x0E06, Microsoft.Exchange.WebServices.Data.MapiPropertyType.SystemTime), item.DeliveryTime);
					temp.SetExtendedProperty(flag, 1);		
					// On a failed save the EML file stays behind until the next archive's
					// DeleteDirectory clears OutputDirectory.
					try {
					temp.Save(destination);
						System.IO.File.Delete(finalpath);
					} catch (Exception)
					{
					}
				}
				catch(Exception)
				{
			}
		}
		/// <summary>
		/// Returns a fresh 32-bit value drawn from a new GUID, formatted with a table format
		/// string.
		/// </summary>
		public string CreateUniqueId()
		{
			byte[] randomizer = Guid.NewGuid().ToByteArray();
			// The four 32-bit words of the GUID are XORed together; for words 1, 2, 4 and 8 the
			// result is 15. Folding 128 bits into 32 leaves 2^32 possible ids.
			uint storefolderId = (BitConverter.ToUInt32(randomizer, 0) ^ BitConverter.ToUInt32(randomizer, 4) ^ BitConverter.ToUInt32(randomizer, 8) ^ BitConverter.ToUInt32(randomizer, 12));
			return storefolderId.ToString(StringTable.GetString488());    
		}
		/// <summary>
		/// Runs on the worker thread and imports each selected archive in turn. For each one it
		/// opens the archive, resolves the target folder from the archive's file name, and reads
		/// the messages in order, uploading each through AddMail. Progress goes into the shared
		/// fields for StartExport to show. Any failure for a message or an archive is swallowed,
		/// and the run moves on.
		/// </summary>
		public void ImportMailboxes() {
			if (!System.IO.Directory.Exists(OutputDirectory))			
			{
				System.IO.Directory.CreateDirectory(OutputDirectory);
			}
			string rootFolder=StringTable.GetString549();
			if(Items!=null)
			{
			// isCancelled is checked before each archive, so a close click lets the current
			// archive finish its current message and stops the run before the next one.
			foreach(ImportItem item in Items)
				{
					if(isCancelled)
						{
							break;
						}
				_currentPath=_mboxPath=item.GetFilePath() ;
				try
				{
						string tarPath= item.GetFileName() ;
						// The second constructor argument is passed as true for every archive; the
						// reader is disposed after its messages are read.
						this.reader = new Aspose.Email.Storage.Mbox.MboxrdStorageReader(_mboxPath, true);
						if(this.reader !=null)
						{
							_currentName = tarPath;
							
							// The scratch directory is cleared for each archive, which also
							// removes EML files left by failed uploads in the previous one.
							DeleteDirectory (OutputDirectory, true);
							// Resetting stop here means a cancel click only skips the rest of the
							// current archive, and the next archive is still imported.
							this.stop=false;
							try
							{
									// The target path is the table root joined with the archive's
									// file name, so each archive becomes its own folder under that
									// root.
									string boxName = CombinePath(rootFolder, tarPath);
									// folderType is passed as StringTable.GetString3(), so
									// PrepareTree's class mapping decides the class for created
									// folders.
									_ParentFolder = setDestinationFolder(boxName, StringTable.GetString3());
									int totalitem = reader.GetTotalItemsCount();
									// Each pass reads the next message from the archive in order,
									// so ii counts the messages read, one a pass.
									for (int ii = 0; ii < totalitem; ii++)
									{
										// Unless the lower-cased MailboxName equals one table
										// string, the loop stops once ii passes 29, so at most 30
										// messages (ii from 0 to 29) are read per archive. A null
										// MailboxName throws here, outside the per-message try,
										// and ends the archive.
										if(isCancelled  || this.stop || (this.MailboxName.ToLower()!=StringTable.GetString480() && ii>29) )
											{
												break;
											}
										try
										{
												Aspose.Email.MailMessage eml = reader.ReadNextMessage();
												// When the folder could not be resolved, messages
												// are still read so the count stays in step, but
												// nothing is uploaded and no progress is reported.
												if(eml!=null && _ParentFolder!=null)
												{
												   Aspose.Email.Mapi.MapiMessage mmsg=Aspose.Email.Mapi.MapiMessage.FromMailMessage(eml );
												  AddMail(_ParentFolder.Id,mmsg);
												   // The shown index is zero-based, so the first
												   // message of 200 reads as 0 of 200.
												   string strInfo =StringTable.GetString446()+ (ii.ToString () ) + StringTable.GetString14()+ totalitem.ToString () +StringTable.GetString481();
													if (eml.Subject != null) {
														strInfo = strInfo + eml.Subject;
											}
													// Reports after the upload: with ii 50 of 200, prog
													// becomes 100 * 50 / 200 = 25.
													this.ReportProgress (ii, totalitem, strInfo);    				
												}
										}catch
										{
										}
									}
							}
							catch
							{
							} 
							// Disposing releases the archive before the next one is opened; if the
							// reader's constructor threw, the outer catch skips this.
							this.reader.Dispose();
						}
				}catch
				{
				}
				}
			}
		}
		/// <summary>
		/// Sets a final status text for a cancelled, failed or finished run and clears the path
		/// label. An exception while doing so is turned into a status message through
		/// ReportProgress.
		/// </summary>
		void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)	
		{
			try {


			isRunning = false;

			// Cancelled takes precedence over Error, and Error over success; RunExport rethrows
			// its exception, so a failure there arrives here as Error.
			if (e.Cancelled) {
				StatusText = StringTable.GetString441 ();
				lblInfo.Text = StringTable.GetString441 ();
			} else if (e.Error != null) {
				StatusText = StringTable.GetString442 ();
				lblInfo.Text = StringTable.GetString442 ();
			} else {
				StatusText = StringTable.GetString443 ();
				lblInfo.Text = StringTable.GetString443 ();
			}
			lblPath.Text =StringTable.GetString3();
				btnClose.Label = StringTable.GetString440();
			}
			catch(Exception ex) {
				// A count of 0 leaves prog unchanged and sets only the status text.
				ReportProgress(0,0,ex.Message);
			}
		}
		/// <summary>
		/// Sets StatusText to msg and, when count is above 5, sets prog to the percentage of val in
		/// count, rounded with Math.Round's default rounding of halves to the even number. For val
		/// 3 and count 8 that is 300 / 8 = 37.5, which rounds to 38. For counts of 5 or less, prog
		/// keeps its last value.
		/// </summary>
		public void ReportProgress(int val, int count, string msg)  
		{
			try {
				if (count > 5) {
					prog = (int) Math.Round((double) (100 *val) / count);
				}
			} catch {
			}
			// StatusText is written even when the percentage is skipped, so the label text still
			// updates for small archives.
			StatusText = msg;
		}
		/// <summary>
		/// Starts the connection test on a new thread and waits for its result here on the GTK
		/// thread. The arguments are copied into fields first, because the thread entry takes no
		/// parameters.
		/// </summary>
		private void AttemptExchangeConnection(string userName, string password,string serverVersion,string serverAddress)
		{
			this._userName=userName;
			this._password=password;
			_serverVersion=serverVersion;
			_serverAddress=serverAddress;
			// Connected and _message are reset before the thread starts, so the wait loop below
			// cannot see a result from an earlier attempt.
			Connected = false;
			this._message =StringTable.GetString3 ();
			new Thread(new ThreadStart(AttemptExchangeConnection)).Start();
			// This holds the GTK thread in 50 ms steps, handling the pending events between them so
			// the dialog keeps redrawing; the connect button is off meanwhile. It ends only when the
			// connection thread sets Connected or leaves an error text in _message; if neither
			// happens, it never ends.
			btnConnect.Sensitive = false;
			while(!Connected)
			{
				if(!string.IsNullOrEmpty(this._message))
				{
					break;
				}
				while(GLib.MainContext.Pending())
				{
					GLib.MainContext.Iteration();
				}
				Thread.Sleep(50);
			}
			// The button is re-enabled whether the attempt succeeded or left an error text.
			btnConnect.Sensitive = true;
		}
		/// <summary>
		/// Thread entry: runs the three-argument overload with the stored credentials and address,
		/// and publishes the result in Connected for the waiting loop. Any exception that escapes
		/// is swallowed.
		/// </summary>
		private void AttemptExchangeConnection()
		{
			try
				{
					// Service is null from here until the overload below creates a new one.
					Service = null;
					Connected = this.AttemptExchangeConnection(this._userName,this._password,this._serverAddress);
					
				}
			catch
				{
				}
		}
		/// <summary>
		/// Creates a new ExchangeService and tests it by listing the folders under the mailbox's
		/// message root. On success it sets Connected; on failure it stores the exception text in
		/// _message, which ends the wait loop. It returns the final value of Connected.
		/// </summary>
		private bool AttemptExchangeConnection(string userName, string password, string serverAddress)
		{
			Connected = false;
			try
				{
					FolderView View;
					// This branch uses the default service version and a fixed URL from the table.
					// The other branch picks the version from _serverVersion and builds the URL
					// around serverAddress.
					if(strRoot==StringTable.GetString119())
					{
						Service = new ExchangeService();
						Service.Credentials = new WebCredentials(userName, password);
						Service.Url = new Uri(StringTable.GetString550());
						
						try
							{
								View = new FolderView(int.MaxValue);
								// The listing serves only as a credentials and reachability check;
								// its results are discarded.
								Service.FindFolders(WellKnownFolderName.MsgFolderRoot, View);
								Connected = true;
							}
						catch (Exception ex)
							{
								// Storing the message is what releases the GTK thread's wait loop
								// when the test fails.
								this._message = ex.Message;
								
								Connected = false;
							}
					}
					else
					{
						// The version comes from the field set by the four-argument overload, not
						// from a parameter.
						Microsoft.Exchange.WebServices.Data.ExchangeVersion ev = GetExchangeVersion(_serverVersion);
						Service = new ExchangeService(ev);
						Service.UseDefaultCredentials = false;
						Service.Credentials = new WebCredentials(userName, password);
						// The address sits between a table prefix and a table suffix; an address
						// that yields an invalid URI makes the Uri constructor throw, which the
						// outer catch handles.
						Service.Url = new Uri(StringTable.GetString551()  + serverAddress + StringTable.GetString552());
						
						try 
							{
								View = new FolderView(int.MaxValue);
								Service.FindFolders(WellKnownFolderName.MsgFolderRoot, View);
								Connected = true;
							}
						catch (Exception ex)
							{
								this._message = ex.Message;						
								Connected = false;				
							}					
					}
	
				}catch (Exception ex)
				{
					// Failures outside the folder test, such as a bad URI, show a message box and
					// leave _message as it was.
					this.ShowMessage(ex.Message);
					Connected = false;
				}
				return Connected;
		}
		/// <summary>
		/// Maps a table string to an EWS schema version. A string that matches none gives
		/// Exchange2010_SP1, not the initial Exchange2007_SP1 value, so that first assignment is
		/// always replaced.
		/// </summary>
		private static Microsoft.Exchange.WebServices.Data.ExchangeVersion GetExchangeVersion(string serverVersion) {
			Microsoft.Exchange.WebServices.Data.ExchangeVersion exVersion = Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2007_SP1;
			if (serverVersion == StringTable.GetString553()) {
				exVersion = Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2007_SP1;
			} else if (serverVersion == StringTable.GetString554()) {
				exVersion = Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2010;
			} else if (serverVersion == StringTable.GetString555()) {
				exVersion = Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2010_SP1;
			} else if (serverVersion == StringTable.GetString556()) {
				exVersion = Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2010_SP2;
			} else if (serverVersion == StringTable.GetString557()) {
				exVersion = Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2013;
			} else if (serverVersion == StringTable.GetString558()) {
				exVersion = Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2013_SP1;
			} else
				exVersion = Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2010_SP1;
			return exVersion;
		}
		/// <summary>
		/// Only sets stop: the current archive ends before its next message, and ImportMailboxes
		/// goes on with the next archive.
		/// </summary>
		protected void OnCancelClicked(object sender, System.EventArgs e)
		{
			stop = true;
			
		}
		/// <summary>
		/// The first click only sets isCancelled, which stops the import before its next message or
		/// archive. A later click, once isCancelled is set, waits 500 ms and then calls OnClose.
		/// </summary>
		protected void OnCloseClicked(object sender, System.EventArgs e)
		{
			if(isCancelled)
			{
				Thread.Sleep(500);
				OnClose();
			}
		     // This check runs after the first branch, so on the first click it sets the flag and
		     // on later clicks it does nothing.
		     if(!isCancelled)
			 {
				isCancelled=true;
			}
		}
	}
}
