/*
 * Runs the main window of a desktop tool that collects mbox mail files into one shared list and
 * hands that list to export and import dialogs. The constructor builds the widgets. It then
 * applies an embedded library license, loads a server-supplied configuration and reads a local
 * registration file; the license and the registration file are stored as text that DecryptText and
 * DecompressText turn back into usable data. Files enter the list one by one through a file
 * chooser, or through a recursive folder scan on a BackgroundWorker; both paths call AddMailbox
 * while holding the list's lock. RefreshFileList rebuilds the view after each change, and clearing
 * the list disposes each open reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Net;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;
using System.ComponentModel;
using Microsoft.Exchange.WebServices.Data;
using Aspose.Email.Storage.Mbox;
using Gtk;
using Aspose.Email;
using Aspose.Email.Clients;
using Aspose.Email.Clients.Imap;
using App.Strings;

namespace MailImport
{
	/// <summary>
	/// Top-level GTK window holding the mailbox list, the status line and the footer buttons. Every
	/// handler runs on the GTK thread except ScanSourceFolder and ScanDirectory, which run on the
	/// scan worker and share only mailboxes, selectedFolder and statusMessage with the UI thread.
	/// </summary>
	public class MainWindow : Gtk.Window
	{
        /// <summary>
        /// Starts at the same string LoadRegistration assigns when the registration check fails,
        /// and is switched when it passes. The export and import dialogs receive it as their
        /// mailbox or folder name.
        /// </summary>
        public string licenseStatus = StringTable.GetString0();
        /// <summary>
        /// Fixed identifier that is posted to the configuration server, compared with the machine
        /// id stored in the registration file, and handed to the registration dialog.
        /// </summary>
        string machineId = StringTable.GetString1();
        /// <summary>
        /// Set twice in the constructor. The final value, the temp folder plus a suffix with one
        /// substring replaced, is the output or save directory given to the export and import
        /// dialogs.
        /// </summary>
        string tempPath = null;
        string optionText = StringTable.GetString2();
        string selectedFile = StringTable.GetString3();
        string selectionText = StringTable.GetString3();
        /// <summary>
        /// Filled by LoadRegistration. The same object is reused and overwritten on every reload
        /// rather than replaced.
        /// </summary>
        RegistrationInfo registration = new RegistrationInfo();
        /// <summary>
        /// Holds the URLs read by LoadServerConfig. The link handlers test each URL for null before
        /// opening it, so a value that was never loaded opens nothing.
        /// </summary>
        ServerConfig serverConfig = new ServerConfig();
        /// <summary>
        /// Shared list of opened mbox files, created in the constructor. It is locked while it is
        /// filled, listed or cleared, because the folder scan adds to it from a worker thread. Each
        /// item owns an open reader that OnClearClicked disposes.
        /// </summary>
        public List<ImportItem> mailboxes = null;

        public ExchangeService exchangeService;

        /// <summary>
        /// Written by the scan worker and by UpdateProgress. The polling loop in
        /// OnBrowseFolderClicked copies it into statusLabel, so the worker never has to touch a GTK
        /// widget itself.
        /// </summary>
        private string statusMessage = StringTable.GetString3();

        private string infoText = StringTable.GetString3();

        public ImapClient imapClient;
        public ImapFolderInfo selectedImapFolder;

        private string folderText = StringTable.GetString3();
        private ImapFolderInfoCollection imapFolders;
        /// <summary>
        /// Initial model of fileTreeView. RefreshFileList replaces the view's model with a fresh
        /// ListStore, so this store is only shown until the first refresh.
        /// </summary>
        private TreeStore fileStore;

        private TreeModelFilter fileFilter;
        /// <summary>
        /// Recreated for each folder scan in OnBrowseFolderClicked.
        /// </summary>
        private BackgroundWorker scanWorker;
        bool isBusy = false;

        private string itemText = StringTable.GetString3();
        private int progressPercent = 0;
        string modeText = StringTable.GetString4();
        public string exportRoot;
        public int itemCount;
        public Aspose.Email.Storage.Pst.PersonalStorage pstStorage = null;
        private Aspose.Email.Storage.Pst.FolderInfo pstFolder1;
        private Aspose.Email.Storage.Pst.FolderInfo pstFolder2;
        private Aspose.Email.Storage.Pst.FolderInfo pstFolder3;
        private Aspose.Email.Storage.Pst.FolderInfo pstFolder4;
        private Aspose.Email.Storage.Pst.FolderInfo pstFolder5;
        private Aspose.Email.Storage.Pst.FolderInfo pstFolder6;
        private Folder exchangeFolder = null;
        private bool isCancelled = false;
        private int bufferSize = 1024;
        private bool isConnected = false;
        private bool isRunning = false;
        bool isReady = false;
        /// <summary>
        /// Folder under the user's documents that holds the cached configuration and the
        /// registration file. The constructor sets it before LoadServerConfig and LoadRegistration
        /// run; their own fallbacks apply only when it is null or empty.
        /// </summary>
        string dataDirectory = StringTable.GetString3();
        /// <summary>
        /// Folder chosen in OnBrowseFolderClicked. The worker reads it in ScanSourceFolder, so it
        /// must be set before the worker starts.
        /// </summary>
        string selectedFolder = StringTable.GetString3();

        private TreeStore folderStore = null;
        List<FolderEntry> folderEntries;

        private Gtk.UIManager uiManager;
        private Gtk.Action openMenuAction;
        private Gtk.Action convertMenuAction;
        private Gtk.Action settingsMenuAction;
        private Gtk.Action helpMenuAction;
        private Gtk.Action quitMenuAction;
        private Gtk.Action helpAction;
        private Gtk.Action linkOneAction;
        private Gtk.Action openFileAction;
        private Gtk.Action filterAction;
        private Gtk.Action quitAction;
        private Gtk.Action documentationAction;
        private Gtk.Action websiteAction;
        private Gtk.Action settingsAction;
        private Gtk.Action openFileAction2;
        private Gtk.Action filterAction2;
        private Gtk.Action websiteAction2;
        private Gtk.Action settingsAction2;
        private Gtk.Action documentationAction2;
        private Gtk.Action quitAction2;
        private Gtk.Action linkTwoAction;
        private Gtk.Action quitAction3;
        private Gtk.Action openFileAction3;
        private Gtk.Action filterAction3;
        private Gtk.Action exportAction;
        private Gtk.Action importAction;
        private Gtk.Action quitAction4;
        private Gtk.Action websiteAction3;
        private Gtk.VBox mainBox;
        private Gtk.Image bannerImage;
        private Gtk.Toolbar mainToolbar;
        private Gtk.HSeparator toolbarSeparator;
        private Gtk.VBox contentBox;
        private Gtk.HBox listBox;
        private Gtk.ScrolledWindow listScrolledWindow;
        private Gtk.TreeView fileTreeView;
        private Gtk.HSeparator listSeparator;
        private Gtk.HBox buttonBox;
        private Gtk.Label infoLabel;
        private Gtk.Label hintLabel;
        private Gtk.Button clearButton;
        private Gtk.VSeparator clearSeparator;
        private Gtk.Button browseFolderButton;
        private Gtk.VSeparator browseSeparator;
        private Gtk.Button openFileButton;
        private Gtk.HSeparator statusSeparator;
        private Gtk.Label statusLabel;
        private Gtk.HSeparator footerSeparator;
        private Gtk.EventBox footerEventBox;
        private Gtk.HBox footerBox;
        private Gtk.Button websiteButton;
        private Gtk.VSeparator footerButtonSeparator;
        private Gtk.Button settingsButton;
        private Gtk.Button filterButton;

        /// <summary>
        /// The order of steps matters here. Widgets must exist before the colours, the tree columns
        /// and the registration check touch them. dataDirectory must be set before the
        /// configuration and registration loaders build file paths from it.
        /// </summary>
        public MainWindow() :
				base(Gtk.WindowType.Toplevel)
		{
			// Creates every widget and connects the handlers. Nothing below could reference
			// fileTreeView, footerBox or the footer buttons without it.
			this.BuildInterface();
            // Builds the data folder from three path parts below My Documents and creates it when
            // missing. CreateDirectory also creates any missing parent folders.
            dataDirectory = System.IO.Path.Combine((System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)), StringTable.GetString5(), StringTable.GetString6(), StringTable.GetString7());
            if (!System.IO.Directory.Exists(dataDirectory))
                System.IO.Directory.CreateDirectory(dataDirectory);

            // Runs before any mail file can be opened, so the mail library's license state is
            // settled before AddMailbox first uses the library.
            this.ApplyLibraryLicense();
            // On the first run this fetches the configuration over the network, which holds up the
            // constructor for the length of one web request.
            this.LoadServerConfig();
            // Paints the window and the list area white and gives the footer, its buttons and the
            // toolbar fixed blues. The toolbar's foreground gets the same colour as its
            // background.
            base.ModifyBg(StateType.Normal, new Gdk.Color(255, 255, 255));
            this.footerEventBox.ModifyBg(StateType.Normal, new Gdk.Color(199, 230, 250));
            this.listBox.ModifyBg(StateType.Normal, new Gdk.Color(255, 255, 255));
            this.footerBox.ModifyBg(StateType.Normal, new Gdk.Color(74, 134, 172));
            this.websiteButton.ModifyBg(StateType.Normal, new Gdk.Color(199, 230, 250));
            this.filterButton.ModifyBg(StateType.Normal, new Gdk.Color(199, 230, 250));
            this.settingsButton.ModifyBg(StateType.Normal, new Gdk.Color(199, 230, 250));
            this.mainToolbar.ModifyBg(StateType.Normal, new Gdk.Color(199, 230, 250));
            this.mainToolbar.ModifyFg(StateType.Normal, new Gdk.Color(199, 230, 250));
            tempPath = System.IO.Path.GetTempPath();
            mailboxes = new List<ImportItem>();
            // The three text columns show model columns 0, 1 and 2. RefreshFileList fills those
            // with each item's file path, file name and message count, in that order.
            TreeViewColumn col1 = new TreeViewColumn();
            col1.Title = StringTable.GetString8();
            CellRendererText fileCrt = new CellRendererText();
            col1.PackStart(fileCrt, true);
            col1.MinWidth = 320;
            // tells the Cell Renderer that the text to be  
            // displayed comes form the first column  
            col1.AddAttribute(fileCrt, StringTable.GetString9(), 0);
            TreeViewColumn col2 = new TreeViewColumn();
            col2.Title = StringTable.GetString10();
            CellRendererText pathCrt = new CellRendererText();
            col2.PackStart(pathCrt, true);
            col2.MinWidth = 220;
            col2.AddAttribute(pathCrt, StringTable.GetString9(), 1);
            TreeViewColumn col3 = new TreeViewColumn();
            col3.Title = StringTable.GetString11();
            CellRendererText sizeText = new CellRendererText();
            col3.PackStart(sizeText, true);
            col3.MinWidth = 150;
            col3.AddAttribute(sizeText, StringTable.GetString9(), 2);
           
            // Three string columns, matching the three AddAttribute indexes above.
            fileStore = new TreeStore(typeof(string), typeof(string), typeof(string));
            fileTreeView.AppendColumn(col1);
            fileTreeView.AppendColumn(col2);
            fileTreeView.AppendColumn(col3);
            fileTreeView.Model = fileStore;
            fileTreeView.ExpandAll();
            // Overwrites the earlier tempPath with the temp folder plus a suffix, then replaces
            // one substring with another throughout the whole path.
            tempPath = System.IO.Path.GetTempPath() + StringTable.GetString12();
            tempPath = tempPath.Replace(StringTable.GetString13(), StringTable.GetString14());
            // Runs last because it shows or hides footer buttons and sets the window title, both
            // of which need the widgets from BuildInterface.
            this.LoadRegistration();
         }


        // Updates the model views.
        void RefreshFileList()
        {
            // Builds a fresh ListStore instead of clearing the old model, so rows of removed items
            // disappear without being tracked. The old model is dropped when the new one is
            // assigned.
            ListStore liststore = new ListStore(typeof(string), typeof(string), typeof(string));
            if (mailboxes != null)
            {
                // The lock covers the whole foreach. It keeps the scan worker from adding items
                // during the enumeration, which would otherwise throw InvalidOperationException.
                lock (mailboxes)
                foreach (ImportItem k in mailboxes)
                {
                    TreeIter iter = liststore.AppendValues(k.GetFilePath(), k.GetFileName(), k.GetItemCount());
                    // Stores the row's iterator on the item so code holding the item can find its
                    // row. The iterator is valid only for this ListStore and is replaced on the
                    // next refresh.
                    k.SetIter(iter);
                }
            }
            // Replaces whatever model the view had, including the initial fileStore.
            fileTreeView.Model = liststore;
        }

        // Adds a new container to the list.
        void AddFolderEntry(String name, TreeIter iter)
        {
            // Linear search by exact, case-sensitive name. A second entry with the same name is
            // ignored and the first entry keeps its iterator. folderEntries must already exist,
            // since this method, unlike FindFolderEntry, does not check it for null.
            bool exists = false;

            foreach (FolderEntry k in folderEntries)
            {
                if (k.GetName() == name)
                {
                    exists = true;
                    break;
                }
            }

            if (exists == false)
            {
                FolderEntry entry = new FolderEntry();
                entry.SetName(name);
                entry.SetIter(iter);
                folderEntries.Add(entry);
            }
        }

        /// <summary>
        /// Returns the first entry whose name matches exactly. It returns null when no entry
        /// matches or when folderEntries has not been created.
        /// </summary>
        FolderEntry FindFolderEntry(String name)
        {
            FolderEntry r = null;

            if (folderEntries != null)
            {
                foreach (FolderEntry k in folderEntries)
                {
                    if (k.GetName() == name)
                    {
                        r = k;
                        break;
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Loads the mail library's license from an embedded string. The string is decrypted, then
        /// decompressed, and the resulting text is passed to License.SetLicense as a UTF-8 stream.
        /// Any failure along the way is swallowed, so the window still opens and the library runs
        /// without this license applied.
        /// </summary>
        void ApplyLibraryLicense()
        {
            try
            {
                string key = StringTable.GetString15();
                Aspose.Email.License l = new Aspose.Email.License();
                key = DecryptText(key);
                string keychain = this.DecompressText(key);
                Stream license = new MemoryStream(Encoding.UTF8.GetBytes(keychain));
                license.Seek(0, SeekOrigin.Begin);
                l.SetLicense(license);
                license.Close();
            }
            catch { }
        }

        /// <summary>
        /// Fills serverConfig from an XML document that is downloaded once and cached under
        /// dataDirectory. When the cache file exists it is always used, so a changed server reply
        /// is not seen until that file is gone. When it is missing, the machine id is posted to a
        /// URL and the reply is saved before it is parsed.
        /// </summary>
        void LoadServerConfig()
        {
            string configXml = StringTable.GetString3();
            // Applies only when dataDirectory is null or empty. The last two path parts come from
            // different string-table entries than the constructor's.
            if (String.IsNullOrEmpty(dataDirectory))
            {
                dataDirectory = System.IO.Path.Combine((System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)), StringTable.GetString5(), StringTable.GetString16(), StringTable.GetString17());
                if (!System.IO.Directory.Exists(dataDirectory))
                    System.IO.Directory.CreateDirectory(dataDirectory);
            }
            string configFile = System.IO.Path.Combine(dataDirectory, StringTable.GetString18());
            // First run: there is no cached file, so the configuration is fetched from the server.
            if (!System.IO.File.Exists(configFile))
            {
                string url = StringTable.GetString19();
                try
                {
                    using (var wb = new WebClient())
                    {
                        var data = new System.Collections.Specialized.NameValueCollection
					                                { { StringTable.GetString20(), this.machineId } };
                        // UploadValues sends the pair as a form-encoded POST and returns the raw
                        // response body. A network or HTTP error throws and is swallowed below;
                        // configXml then keeps its initial value, no cache file is written, and
                        // the next start tries again.
                        var response = wb.UploadValues(url, "POST", data);
                        configXml = System.Text.Encoding.UTF8.GetString(response);
                        // The reply is cached before parsing, so it is kept even if it later fails
                        // to parse, and from then on the download is skipped.
                        System.IO.File.WriteAllText(configFile, configXml);
                    }
                }
                catch { }
            }
            else
            {
                // Later runs read the cached copy and make no network request.
                configXml = System.IO.File.ReadAllText(configFile);
            }
            try
            {
                // A parse failure, including one caused by an empty or non-XML reply, is caught at
                // the end and leaves serverConfig untouched.
                XDocument doc = XDocument.Parse(configXml);
                if (doc != null)
                {
                    // Elements on an XDocument looks only at the root element. The loop therefore
                    // runs once when the root has the expected name and not at all otherwise.
                    foreach (XElement cTree in doc.Elements(StringTable.GetString21()))
                    {
                        // Each setter reads a required child element. If one is missing, Element
                        // returns null and reading Value throws, so the settings read before it
                        // are kept and the rest stay unset.
                        serverConfig.SetProductName(cTree.Element(StringTable.GetString22()).Value.ToString());
                        serverConfig.SetVersion(cTree.Element(StringTable.GetString23()).Value.ToString());
                        serverConfig.SetWebsiteUrl(cTree.Element(StringTable.GetString24()).Value.ToString());
                        serverConfig.SetPurchaseUrl(cTree.Element(StringTable.GetString25()).Value.ToString());
                        serverConfig.SetSupportUrl(cTree.Element(StringTable.GetString26()).Value.ToString());
                        serverConfig.SetHelpUrl(cTree.Element(StringTable.GetString27()).Value.ToString());
                        serverConfig.SetLinkOneUrl(cTree.Element(StringTable.GetString28()).Value.ToString());
                        serverConfig.SetLinkTwoUrl(cTree.Element(StringTable.GetString29()).Value.ToString());
                        serverConfig.SetUpdateUrl(cTree.Element(StringTable.GetString30()).Value.ToString());
                        serverConfig.SetContactEmail(cTree.Element(StringTable.GetString31()).Value.ToString());
                    }
                }
            }
            catch { }
        }

		/// <summary>
		/// Reads the encrypted registration file and checks it against this machine and against an
		/// activation key recomputed from the file's own fields. It then updates licenseStatus, the
		/// footer buttons and the window title to match. It runs at start-up and again after the
		/// registration dialog closes. When the file is absent, the previous registration values
		/// stay and only the title is recomputed from them. Every exception is swallowed, which can
		/// leave the title or buttons as they were.
		/// </summary>
		void LoadRegistration()
		{
			try
			{
                if (String.IsNullOrEmpty(dataDirectory))
                {
                    dataDirectory = System.IO.Path.Combine(Environment.SpecialFolder.MyDocuments.ToString(), StringTable.GetString16(), StringTable.GetString17());
                    if (!System.IO.Directory.Exists(dataDirectory))
                        System.IO.Directory.CreateDirectory(dataDirectory);
                }
                // The file holds base64 text that is decrypted and then decompressed, the same two
                // steps used for the embedded license.
                string distrixml = System.IO.Path.Combine(dataDirectory, StringTable.GetString32());
                if (System.IO.File.Exists(distrixml))
				{
                    string rvd = System.IO.File.ReadAllText(distrixml);
                    rvd = DecryptText(rvd);
                    string rvs = this.DecompressText(rvd);
                    string rvmd = StringTable.GetString3();
                    XDocument doc = XDocument.Parse(rvs);
                    if (doc != null)
                    {
                        // Each matching child of the root is a registration record. With several
                        // records the last one decides the final state, since each overwrites the
                        // same fields and the same button visibility.
                        foreach (XElement cTree in doc.Root.Elements(StringTable.GetString33()))
                        {
                            registration.SetMachineId(cTree.Element(StringTable.GetString34()).Value.ToString());
                            registration.SetUserName(cTree.Element(StringTable.GetString35()).Value.ToString());
                            registration.SetEmail(cTree.Element(StringTable.GetString36()).Value.ToString());
                            registration.SetCompany(cTree.Element(StringTable.GetString37()).Value.ToString());
                            registration.SetProduct(cTree.Element(StringTable.GetString38()).Value.ToString());
                            registration.SetEdition(cTree.Element(StringTable.GetString39()).Value.ToString());
                            registration.SetExpiry(cTree.Element(StringTable.GetString40()).Value.ToString());
                            registration.SetActivationKey(cTree.Element(StringTable.GetString41()).Value.ToString());
                            
                            // Expected activation key: the same string-table value at both ends,
                            // with machine id, product, edition and expiry joined in between
                            // without separators. The whole string is lowercased, hashed and
                            // uppercased. The lowercasing makes fields that differ only in case
                            // give the same key. The final ToUpper means the stored key must be
                            // written in upper case to compare equal.
                            rvmd = StringTable.GetString42() + registration.GetMachineId() + registration.GetProduct() + registration.GetEdition() + registration.GetExpiry() + StringTable.GetString42();
                            rvmd = rvmd.ToLower();
                            rvmd = this.ComputeMd5Hash(rvmd);
                            rvmd = rvmd.ToUpper();
                            
                            // The status is read after the key is computed, but it is compared
                            // only in the check below.
                            registration.SetStatus(cTree.Element(StringTable.GetString43()).Value.ToString());
                            registration.SetRawXml(rvs);

                            // All three conditions must hold: the stored status equals the active
                            // value, the stored key equals the recomputed one, and the stored
                            // machine id equals this.machineId. A file with a different machine id
                            // fails even when its key matches its own fields.
                            if (registration.GetStatus() == StringTable.GetString44() && registration.GetActivationKey() == rvmd && registration.GetMachineId() == this.machineId)
                            {
                                registration.SetStatus(StringTable.GetString44());
                                this.licenseStatus = StringTable.GetString45();
                                // A passing registration hides the website button, the settings
                                // button and the separator between them.
                                this.websiteButton.Visible = false;
                                this.footerButtonSeparator.Visible = false;
                                this.settingsButton.Visible = false;
                            }
                            else
                            {
                                // Any failed check overwrites the stored status, so the title
                                // logic below sees a non-active status and picks the other title.
                                registration.SetStatus(StringTable.GetString46());
                                this.licenseStatus = StringTable.GetString0();
                                this.websiteButton.Visible = true;
                                this.settingsButton.Visible = true;
                                this.footerButtonSeparator.Visible = true;
                            }
                        }
                    }
				}

                // Title choice: the active status gives one title; any other status, including
                // null, gives the other.
                if (registration != null)
                {
                    if (registration.GetStatus() != null)
                    {
                        if (registration.GetStatus() == StringTable.GetString44())
                        {
                            base.Title = StringTable.GetString47();                           
                        }
                        else
                        {
                            base.Title = StringTable.GetString48();
                        }
					}
					else
					{
                        base.Title = StringTable.GetString48();                       
					}
				}
				else
				{
                    base.Title = StringTable.GetString48();                    
				}

			}
            catch { }
		}


        /// <summary>
        /// Turns stored text back into plain text. One substring is first replaced. The result is
        /// base64-decoded and then decrypted with AES, using a key and an IV both derived from a
        /// fixed passphrase, and the plain bytes are read as UTF-16. Bad base64 throws
        /// FormatException, and a wrong key or damaged data throws CryptographicException; both
        /// callers in this class wrap the call in try/catch.
        /// </summary>
        private static string DecryptText(string text)
        {
            string key = StringTable.GetString49();
            text = text.Replace(StringTable.GetString50(), StringTable.GetString51());
            byte[] cipherBytes = Convert.FromBase64String(text);

            using (Aes encryptor = Aes.Create())
            {
                // Rfc2898DeriveBytes is PBKDF2 with its defaults of 1000 iterations and HMAC-SHA1.
                // The passphrase and the salt are fixed, so every call derives the same key and
                // IV.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(key,
                    new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
                // Two successive GetBytes calls continue one derived stream, so the 16 IV bytes
                // are the ones after the 32 key bytes rather than a repeat of them. A 32-byte key
                // selects AES-256.
                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    // With the Aes defaults, CBC mode and PKCS7 padding, the last block is
                    // decrypted and its padding removed only when the CryptoStream is closed. That
                    // is why Close comes before ms.ToArray.
                    using (CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    // Encoding.Unicode is UTF-16 little-endian, so the plain text must have been
                    // encrypted from UTF-16 bytes. In both callers the result is itself base64,
                    // which goes on to DecompressText.
                    text = Encoding.Unicode.GetString(ms.ToArray());
                }
            }

            return text;
        }

		/// <summary>
		/// Decodes base64 text laid out as a four-byte length of the uncompressed data followed by
		/// a gzip stream, and returns the uncompressed bytes as UTF-8 text. Example: if the first
		/// four bytes are 0x20 0x00 0x00 0x00, BitConverter on a little-endian machine reads 32. A
		/// 32-byte buffer is then allocated and the rest is decompressed into it.
		/// </summary>
		public string DecompressText(string value)
		{
            byte[] bytes = Convert.FromBase64String(value);
            using (var msi = new MemoryStream())
            {
                // BitConverter reads in the machine's byte order, and it throws when fewer than
                // four bytes are present.
                int dataLength = BitConverter.ToInt32(bytes, 0);

                // Copies everything after the length prefix, then rewinds so GZipStream reads from
                // the start of the compressed data.
                msi.Write(bytes, sizeof(int), bytes.Length - sizeof(int));
                var data = new byte[dataLength];
                msi.Position = 0;
                using (var gz = new GZipStream(msi, System.IO.Compression.CompressionMode.Decompress))
                {
                    // The buffer size comes from the length prefix, not from the gzip data itself.
                    gz.Read(data, 0, data.Length);
                }

                return System.Text.Encoding.UTF8.GetString(data);
            }
		}

		/// <summary>
		/// Hashes the input with MD5 and joins the 16 digest bytes in order, each formatted with
		/// the same string-table format. LoadRegistration uppercases the result before comparing
		/// it. The input bytes come from Encoding.Default, which differs between runtimes for
		/// non-ASCII text, so such input only gives the same result under the same encoding.
		/// </summary>
		public string ComputeMd5Hash(string input)
		{
			byte[] array = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.Default.GetBytes(input));
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			for (int i = 0; i < array.Length; i++)
			{
				stringBuilder.Append(array[i].ToString(StringTable.GetString52()));
			}
			return stringBuilder.ToString();
		}

        /// <summary>
        /// Quits the GTK main loop when the window is closed. Setting RetVal to true marks the
        /// event as handled, so GTK's default handler does not destroy the window itself.
        /// </summary>
        protected void OnWindowDeleted(object sender, Gtk.DeleteEventArgs args)
		{
            Gtk.Application.Quit();
            args.RetVal = true;
		}

		/// <summary>
		/// Lets the user pick several files at once. Each file is opened as an mbox through
		/// AddMailbox, and the list is redrawn once after all of them.
		/// </summary>
		protected void OnOpenFileClicked(object sender, System.EventArgs e)
		{
            Gtk.FileChooserDialog fc = new Gtk.FileChooserDialog(StringTable.GetString53(), null, Gtk.FileChooserAction.Open);
            fc.AddButton(Gtk.Stock.Cancel, Gtk.ResponseType.Cancel);
            fc.AddButton(Gtk.Stock.Open, Gtk.ResponseType.Ok);
            fc.DefaultResponse = Gtk.ResponseType.Ok;
            fc.SelectMultiple = true;
            Gtk.FileFilter filter = new Gtk.FileFilter();
            filter.Name = StringTable.GetString54();
            filter.AddPattern(StringTable.GetString55());
            fc.AddFilter(filter);
            if (fc.Run() == (int)Gtk.ResponseType.Ok)
            {
                // GetSelectedFilenames is used instead of the chooser's own Filenames property,
                // for the reason given at its declaration.
                foreach (string filename in GetSelectedFilenames(fc))
                {
                    // The display name is the lowercased file name only. AddMailbox detects
                    // duplicates by the full path, not by this name.
                    string itemname = System.IO.Path.GetFileName(filename);
                    itemname = itemname.ToLower();
                    // The lock keeps this addition apart from a folder scan adding to the same
                    // list.
                    lock (mailboxes) AddMailbox(filename, itemname);
                }
                RefreshFileList();               
            }
            // Destroy runs after both OK and Cancel, so the dialog never outlives this handler.
            fc.Destroy();
		}


        /// <summary>
        /// Native GTK 2 and GLib entry points that GetSelectedFilenames uses to read the chooser's
        /// file list directly.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("libgtk-x11-2.0.so.0")]
        static extern IntPtr gtk_file_chooser_get_filenames(IntPtr chooser);
        [System.Runtime.InteropServices.DllImport("libglib-2.0.so.0")]
        static extern void g_slist_free(IntPtr list);

        // gtk-sharp 2.12's FileChooser.Filenames frees its list wrongly and aborts the program at the next
        // collection, so the names are read from the list here and each one is freed once.
        static List<string> GetSelectedFilenames(Gtk.FileChooserDialog chooser)
        {
            List<string> names = new List<string>();
            // Returns a newly allocated GSList whose data fields are newly allocated filename
            // strings; the caller owns both the nodes and the strings.
            IntPtr list = gtk_file_chooser_get_filenames(chooser.Handle);
            // A GSList node holds two pointers, data then next, so next sits IntPtr.Size bytes
            // into the node. An empty selection gives a null list, and the loop does not run.
            for (IntPtr node = list; node != IntPtr.Zero; node = System.Runtime.InteropServices.Marshal.ReadIntPtr(node, IntPtr.Size))
                names.Add(GLib.Marshaller.FilenamePtrToStringGFree(System.Runtime.InteropServices.Marshal.ReadIntPtr(node)));
            // Frees only the list nodes, since their strings were already freed in the loop.
            g_slist_free(list);
            return names;
        }

        /// <summary>
        /// Opens one mbox file and appends it to mailboxes with its message count, unless an item
        /// with the identical path string is already listed. The caller must hold the lock on
        /// mailboxes. A missing file is skipped. A file the reader cannot open or count is skipped
        /// too, with its reader disposed, and no error reaches the caller. On success the reader
        /// stays open on the item until OnClearClicked disposes it.
        /// </summary>
        void AddMailbox(String path, String name)
        {
            bool exists = false;
            foreach (ImportItem x in mailboxes)
            {
                if (x.GetFilePath() == path)
                {
                    exists = true;
                    break;
                }
            }
            if (exists == false)
            {
                MboxrdStorageReader mbr = null;
                try
                {
                    // A path that no longer exists produces no item and no error.
                    if ((File.Exists(path)))
                    {
                        mbr = new MboxrdStorageReader(path, true);
                        if (mbr != null)
                        {
                            // The count is stored as text because it feeds the third string column
                            // in RefreshFileList.
                            int i = mbr.GetTotalItemsCount();
                            ImportItem y = new ImportItem();
                            y.SetFilePath(path);
                            y.SetFileName(name);
                            y.SetReader(mbr);
                            y.SetItemCount(i.ToString());
                            mailboxes.Add(y);
                        }
                    }
                }
                catch
                {
                    // Disposes the reader if it was created, so a failed open does not keep it
                    // alive. The file is then simply not listed.
                    if (mbr != null)
                        mbr.Dispose();
                }
            }
     
        }


        /// <summary>
        /// Recursively visits dir and every subfolder and offers each file to AddMailbox, except
        /// files whose lowercased extension equals one of two excluded values. It runs on the scan
        /// worker, so it writes statusMessage and never touches widgets. A failure on one file is
        /// swallowed and the loop moves on. A failure listing a folder, such as denied access,
        /// skips that folder and everything below it, while the parent carries on with its other
        /// subfolders.
        /// </summary>
        void ScanDirectory(String dir)
        {
            try
            {
                // Picked up by the polling loop in OnBrowseFolderClicked and shown in the status
                // label.
                this.statusMessage = StringTable.GetString56() + dir;
                // Process the list of files found in the directory.
                DirectoryInfo di = new DirectoryInfo(dir);
                foreach (FileInfo file in di.GetFiles())
                {
                    try
                    {
                        string extension = file.Extension.ToLower();
                        if (extension != StringTable.GetString57() && extension != StringTable.GetString58())
                        {
                            string filePath = file.FullName;
                            string fileName = file.Name;
                            fileName = fileName.ToLower();
                            // The display name is lowercased and has one substring replaced;
                            // AddMailbox still detects duplicates by the full path.
                            fileName = fileName.Replace(StringTable.GetString59(), StringTable.GetString3());
                            this.statusMessage = StringTable.GetString56() + filePath;
                            // The lock is taken per file, so the UI thread can list or clear
                            // mailboxes between files during a long scan.
                            lock (mailboxes) AddMailbox(filePath, fileName);
                        }
                    }
                    catch { }

                }
                // Subfolders are scanned after all files of this folder, depth first; the
                // recursion is as deep as the folder nesting.
                DirectoryInfo[] subDirs = di.GetDirectories();
                foreach (DirectoryInfo dirInfo in subDirs)
                {
                   ScanDirectory(dirInfo.FullName);
                }
              
            }
            catch { }         
        }


		/// <summary>
		/// Asks for one folder, then scans it on a BackgroundWorker while this handler keeps the
		/// GTK loop running itself. The handler does not return until the scan ends, and the list
		/// is redrawn once, after the whole scan.
		/// </summary>
		protected void OnBrowseFolderClicked(object sender, System.EventArgs e)
		{
            Gtk.FileChooserDialog fc = new Gtk.FileChooserDialog(StringTable.GetString60(), null, Gtk.FileChooserAction.SelectFolder);
            fc.AddButton(Gtk.Stock.Cancel, Gtk.ResponseType.Cancel);
            fc.AddButton(Gtk.Stock.SelectAll, Gtk.ResponseType.Ok);
            fc.DefaultResponse = Gtk.ResponseType.Ok;
            fc.SelectMultiple = false;
            // Reset before the dialog, so a cancelled dialog does not reuse an earlier choice. The
            // scan starts only when OK leaves a non-empty folder.
            this.selectedFolder = StringTable.GetString3();
            if (fc.Run() == (int)Gtk.ResponseType.Ok)
            {
                this.selectedFolder = fc.CurrentFolder;
            }
            fc.Destroy();
            if (!String.IsNullOrEmpty(this.selectedFolder))
            {
                this.statusMessage = StringTable.GetString61();
                // A fresh worker for each scan; its DoWork runs ScanSourceFolder on a thread-pool
                // thread.
                this.scanWorker = new BackgroundWorker();
                this.scanWorker.DoWork += new DoWorkEventHandler(
                this.ScanSourceFolder);
                this.scanWorker.WorkerReportsProgress = true;
                this.scanWorker.WorkerSupportsCancellation = true;
                if (this.scanWorker.IsBusy != true)
                {
                    // Start the asynchronous operation.  
                    this.scanWorker.RunWorkerAsync();
                }   
                // Polls until the worker finishes, copying statusMessage into the label and
                // dispatching GTK events on each pass. Because events are dispatched here, other
                // handlers, such as clearing the list, can run mid-scan, and the lock on mailboxes
                // keeps their list access apart from the worker's.
                while (this.scanWorker.IsBusy == true)
                {
                     try
                    {
                        if (!string.IsNullOrEmpty(this.statusMessage))
                        {
                            this.statusLabel.Text = this.statusMessage;
                        }
                        // Exceptions from a dispatched handler are swallowed here, so the loop
                        // keeps waiting for the worker.
                        GLib.MainContext.Iteration();
                    }
                    catch { }
                }
                // Set after the loop, so the worker's last message is replaced by the finished
                // text.
                this.statusLabel.Text = StringTable.GetString62();
                RefreshFileList();
            }
		}

        /// <summary>
        /// DoWork handler, run on the worker thread. It scans selectedFolder between two status
        /// texts. Exceptions are swallowed, so the worker always completes without an error result
        /// and the polling loop ends.
        /// </summary>
        public void ScanSourceFolder(object sender, DoWorkEventArgs e)
        {
            try
            {
                this.statusMessage = StringTable.GetString61();
                try
                {
                    ScanDirectory(selectedFolder);
                }
                catch { }
                this.statusMessage = StringTable.GetString63();
            }
            catch { }
        }

        /// <summary>
        /// Records column 0 of the activated row as selectedFile; after any refresh, that column
        /// holds the item's file path. It reads whichever model the view currently has.
        /// </summary>
        protected void OnRowActivated(object o, RowActivatedArgs args)
        {
            TreeModel model = fileTreeView.Model;
            TreeIter iter;
            model.GetIter(out iter, args.Path);

            object groupname = model.GetValue(iter, 0);
            this.selectedFile = groupname.ToString();
        }

        /// <summary>
        /// Shows a modal warning with a Close button and returns after it is dismissed; every
        /// message uses the warning type.
        /// </summary>
        public void ShowMessage(string message, int type = 0)
        {
            MessageDialog md = new MessageDialog(this,
            DialogFlags.DestroyWithParent, Gtk.MessageType.Warning,
            ButtonsType.Close, message);
            md.Run();
            md.Destroy();
        }

		/// <summary>
		/// Removes every item and disposes its reader. A copy of the list is iterated, so removing
		/// from the list itself does not break the enumeration. Each item is removed before its
		/// reader is disposed, so an item leaves the list even if Dispose throws, and one failure
		/// does not stop the rest.
		/// </summary>
		protected void OnClearClicked(object sender, System.EventArgs e)
		{
            if (mailboxes != null)
            {
                lock (mailboxes)
                foreach (ImportItem k in mailboxes.ToArray())
                {
                    try
                    {
                        // Runs under the lock, so a scan in progress waits and cannot add to the
                        // list during clearing.
                        mailboxes.Remove(k);
                        k.GetReader().Dispose();
                    }
                    catch { }
                }
            }
            RefreshFileList();	
		}

		/// <summary>
		/// Opens the help URL from the server configuration. OpenWebLink ignores anything that is
		/// not an absolute http or https URL.
		/// </summary>
		protected void OnHelpClicked(object sender, System.EventArgs e)
		{
			if (serverConfig != null && serverConfig.GetHelpUrl() != null)
			{
                OpenWebLink(serverConfig.GetHelpUrl());
			}
		}

		/// <summary>
		/// Same action as OnHelpClicked, but any failure while starting the browser is swallowed.
		/// </summary>
		protected void OnOpenDocumentation(object sender, System.EventArgs e)
		{
			try
			{
                if (serverConfig != null && serverConfig.GetHelpUrl() != null)
				{
                    OpenWebLink(serverConfig.GetHelpUrl());
				}
			}
            catch { }
		}

		/// <summary>
		/// Ends the GTK main loop; the window itself is not destroyed here.
		/// </summary>
		protected void OnQuitClicked(object sender, System.EventArgs e)
		{
            Gtk.Application.Quit();
		}

		protected void OnWebsiteClicked(object sender, System.EventArgs e)
		{
			if (serverConfig != null && serverConfig.GetWebsiteUrl() != null)
			{
                OpenWebLink(serverConfig.GetWebsiteUrl());
			}
		}

		/// <summary>
		/// Runs the modal registration dialog with the machine id and the data folder. It then
		/// rereads the registration file, so the title and footer buttons match whatever file is
		/// present once the dialog has closed.
		/// </summary>
		protected void OnSettingsClicked(object sender, System.EventArgs e)
		{
            using (RegistrationDialog dialog = new RegistrationDialog(this))
            {
                dialog.Name = StringTable.GetString64();
                dialog.SetPosition(Gtk.WindowPosition.CenterAlways);
                dialog.MachineId(this.machineId);
                // Passes dataDirectory, the folder where LoadRegistration looks for the
                // registration file.
                dialog.HardwareId(dataDirectory);
                dialog.Run();
                dialog.Destroy();
                LoadRegistration();
            }
		}

        /// <summary>
        /// Stores the latest message and, for totals above 5, the rounded percentage done. Example:
        /// current 3 of total 8 gives 300 / 8 = 37.5, and Math.Round's default rounding to even
        /// yields 38. For totals of 5 or less, progressPercent keeps its previous value.
        /// </summary>
        public void UpdateProgress(int current, int total, string message)
        {
            try
            {
                if (total > 5)
                {
                    progressPercent = (int)Math.Round((Double)(100 * current) / total);
                }
            }
            catch { }
            // The message is stored on every call, whatever the total, for display by the status
            // loop.
            statusMessage = message;
        }


        /// <summary>
        /// Opens the export dialog only when at least one mailbox is listed. It passes the temp
        /// output folder, licenseStatus as the mailbox name, the tree view and the mailboxes list.
        /// After the dialog closes, its status text, if non-empty, replaces the status line.
        /// </summary>
        protected void OnExportClicked(object sender, System.EventArgs e)
        {
            if (mailboxes.Count > 0)
            {
                using (MigrationDialog dialog = new MigrationDialog(this))
                {
                    dialog.Name = StringTable.GetString65();
                    dialog.SetPosition(Gtk.WindowPosition.CenterAlways);
                    dialog.OutputDirectory = tempPath;
                    dialog.MailboxName = licenseStatus;
                    dialog.FolderTree = fileTreeView;
                    dialog.Items = mailboxes;
                    dialog.Run();
                    // Read before Destroy, while the dialog object still holds its result.
                    String x = dialog.StatusText;
                    if (!String.IsNullOrEmpty(x))
                    {
                        this.statusLabel.Text = x;
                    }
                    dialog.Destroy();
                }
            }
            else
            {
                ShowMessage(StringTable.GetString66());
            }
        }

        /// <summary>
        /// Same inputs and empty-list warning as OnExportClicked, but through ImportDialog and its
        /// setter methods.
        /// </summary>
        protected void OnImportClicked(object sender, EventArgs e)
        {
            if (mailboxes.Count > 0)
            {
                using (ImportDialog dialog = new ImportDialog(this))
                {
                    dialog.Name = StringTable.GetString65();
                    dialog.SetPosition(Gtk.WindowPosition.CenterAlways);
                    dialog.SetSaveDirectory(tempPath);
                    dialog.SetFolderName(licenseStatus);
                    dialog.SetFolderView(fileTreeView);
                    dialog.SetMailItems(mailboxes);
                    dialog.Run();
                    String x = dialog.GetLastStatus();
                    if (!String.IsNullOrEmpty(x))
                    {
                        this.statusLabel.Text = x;
                    }
                    dialog.Destroy();
                }
            }
            else
            {
                ShowMessage(StringTable.GetString66());
            }
        }

        /// <summary>
        /// Opens ImportDialog with the same inputs as OnImportClicked. The three filter actions and
        /// the footer filter button all lead here.
        /// </summary>
        protected void OnFilterClicked(object sender, EventArgs e)
        {
            if (mailboxes.Count > 0)
            {
                using (ImportDialog dialog = new ImportDialog(this))
                {
                    dialog.Name = StringTable.GetString65();
                    dialog.SetPosition(Gtk.WindowPosition.CenterAlways);
                    dialog.SetSaveDirectory(tempPath);
                    dialog.SetFolderName(licenseStatus);
                    dialog.SetMailItems(mailboxes);
                    dialog.SetFolderView(fileTreeView);
                    dialog.Run();
                    String x = dialog.GetLastStatus();
                    if (!String.IsNullOrEmpty(x))
                    {
                        this.statusLabel.Text = x;
                    }
                    dialog.Destroy();
                }
            }
            else
            {
                ShowMessage(StringTable.GetString66());
            }
        }
              
        /// <summary>
        /// Opens the first extra link from the server configuration when one was loaded.
        /// </summary>
        protected void OnLinkOneClicked(object sender, EventArgs e)
        {
            if (serverConfig != null && serverConfig.GetLinkOneUrl() != null)
            {
                OpenWebLink(serverConfig.GetLinkOneUrl());
            }
        }

        /// <summary>
        /// Opens the second extra link from the server configuration when one was loaded.
        /// </summary>
        protected void OnLinkTwoClicked(object sender, EventArgs e)
        {
            if (serverConfig != null && serverConfig.GetLinkTwoUrl() != null)
            {
                OpenWebLink(serverConfig.GetLinkTwoUrl());
            }
        }

        /// <summary>
        /// Launches xdg-open for an absolute http or https URL and returns the started process. Any
        /// other string, including null, a relative path or a file URL, starts nothing and returns
        /// null.
        /// </summary>
        internal static Process OpenWebLink(string url)
        {
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                // Mono on Linux looks up xdg-open for a bare URL and then starts nothing, so the URL goes to xdg-open.
                return Process.Start("xdg-open", uri.AbsoluteUri);
            }
            return null;
        }

        /// <summary>
        /// Creates the actions, builds the toolbar from a UI description string and assembles the
        /// widget tree, then shows the window and connects every handler. From top to bottom, the
        /// main box stacks banner, toolbar, separator, list, separator, button row, separator,
        /// status label, separator and footer. The method is virtual and called from the
        /// constructor, so an override runs before the rest of the constructor.
        /// </summary>
        protected virtual void BuildInterface()
		{
            // Runs before any action or button below asks for an icon.
            IconRegistry.RegisterIcons(this);
            this.uiManager = new Gtk.UIManager();
            // All actions go into one group. Their names must match the names used in the UI
            // description given to AddUiFromString, or the toolbar items have no action.
            Gtk.ActionGroup w1 = new Gtk.ActionGroup(StringTable.GetString67());
            // Each action takes a name, a translated label, no tooltip and a stock icon id;
            // ShortLabel is the text shown on toolbar buttons.
            this.openMenuAction = new Gtk.Action(StringTable.GetString68(), Mono.Unix.Catalog.GetString(StringTable.GetString69()), null, StringTable.GetString70());
            this.openMenuAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString69());
            w1.Add(this.openMenuAction, null);
            this.convertMenuAction = new Gtk.Action(StringTable.GetString71(), Mono.Unix.Catalog.GetString(StringTable.GetString72()), null, StringTable.GetString73());
            this.convertMenuAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString72());
            w1.Add(this.convertMenuAction, null);
            this.settingsMenuAction = new Gtk.Action(StringTable.GetString74(), Mono.Unix.Catalog.GetString(StringTable.GetString75()), null, StringTable.GetString76());
            this.settingsMenuAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString75());
            w1.Add(this.settingsMenuAction, null);
            this.helpMenuAction = new Gtk.Action(StringTable.GetString77(), Mono.Unix.Catalog.GetString(StringTable.GetString78()), null, StringTable.GetString79());
            this.helpMenuAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString78());
            w1.Add(this.helpMenuAction, null);
            this.quitMenuAction = new Gtk.Action(StringTable.GetString80(), Mono.Unix.Catalog.GetString(StringTable.GetString81()), null, StringTable.GetString82());
            this.quitMenuAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString81());
            w1.Add(this.quitMenuAction, null);
            this.helpAction = new Gtk.Action(StringTable.GetString83(), Mono.Unix.Catalog.GetString(StringTable.GetString84()), null, null);
            this.helpAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString85());
            w1.Add(this.helpAction, null);
            this.linkOneAction = new Gtk.Action(StringTable.GetString86(), Mono.Unix.Catalog.GetString(StringTable.GetString87()), null, null);
            this.linkOneAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString78());
            w1.Add(this.linkOneAction, null);
            this.openFileAction = new Gtk.Action(StringTable.GetString88(), Mono.Unix.Catalog.GetString(StringTable.GetString69()), null, StringTable.GetString89());
            this.openFileAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString69());
            w1.Add(this.openFileAction, null);
            this.filterAction = new Gtk.Action(StringTable.GetString90(), Mono.Unix.Catalog.GetString(StringTable.GetString91()), null, StringTable.GetString73());
            this.filterAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString91());
            w1.Add(this.filterAction, null);
            this.quitAction = new Gtk.Action(StringTable.GetString92(), Mono.Unix.Catalog.GetString(StringTable.GetString93()), null, StringTable.GetString82());
            this.quitAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString93());
            w1.Add(this.quitAction, null);
            this.documentationAction = new Gtk.Action(StringTable.GetString94(), Mono.Unix.Catalog.GetString(StringTable.GetString95()), null, StringTable.GetString79());
            this.documentationAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString95());
            w1.Add(this.documentationAction, null);
            this.websiteAction = new Gtk.Action(StringTable.GetString96(), Mono.Unix.Catalog.GetString(StringTable.GetString97()), null, StringTable.GetString98());
            this.websiteAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString97());
            w1.Add(this.websiteAction, null);
            this.settingsAction = new Gtk.Action(StringTable.GetString99(), Mono.Unix.Catalog.GetString(StringTable.GetString100()), null, StringTable.GetString76());
            this.settingsAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString100());
            w1.Add(this.settingsAction, null);
            this.openFileAction2 = new Gtk.Action(StringTable.GetString101(), Mono.Unix.Catalog.GetString(StringTable.GetString69()), null, StringTable.GetString70());
            this.openFileAction2.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString69());
            w1.Add(this.openFileAction2, null);
            this.filterAction2 = new Gtk.Action(StringTable.GetString102(), Mono.Unix.Catalog.GetString(StringTable.GetString103()), null, StringTable.GetString73());
            this.filterAction2.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString103());
            w1.Add(this.filterAction2, null);
            this.websiteAction2 = new Gtk.Action(StringTable.GetString104(), Mono.Unix.Catalog.GetString(StringTable.GetString105()), null, StringTable.GetString98());
            this.websiteAction2.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString105());
            w1.Add(this.websiteAction2, null);
            this.settingsAction2 = new Gtk.Action(StringTable.GetString106(), Mono.Unix.Catalog.GetString(StringTable.GetString75()), null, StringTable.GetString76());
            this.settingsAction2.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString75());
            w1.Add(this.settingsAction2, null);
            this.documentationAction2 = new Gtk.Action(StringTable.GetString107(), Mono.Unix.Catalog.GetString(StringTable.GetString78()), null, StringTable.GetString79());
            this.documentationAction2.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString78());
            w1.Add(this.documentationAction2, null);
            this.quitAction2 = new Gtk.Action(StringTable.GetString108(), Mono.Unix.Catalog.GetString(StringTable.GetString81()), null, StringTable.GetString109());
            this.quitAction2.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString81());
            w1.Add(this.quitAction2, null);
            this.linkTwoAction = new Gtk.Action(StringTable.GetString110(), Mono.Unix.Catalog.GetString(StringTable.GetString111()), null, null);
            this.linkTwoAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString111());
            w1.Add(this.linkTwoAction, null);
            this.quitAction3 = new Gtk.Action(StringTable.GetString112(), Mono.Unix.Catalog.GetString(StringTable.GetString113()), null, null);
            this.quitAction3.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString113());
            w1.Add(this.quitAction3, null);
            this.openFileAction3 = new Gtk.Action(StringTable.GetString114(), Mono.Unix.Catalog.GetString(StringTable.GetString69()), null, StringTable.GetString70());
            this.openFileAction3.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString69());
            w1.Add(this.openFileAction3, null);
            this.filterAction3 = new Gtk.Action(StringTable.GetString115(), Mono.Unix.Catalog.GetString(StringTable.GetString116()), null, StringTable.GetString73());
            this.filterAction3.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString116());
            w1.Add(this.filterAction3, null);
            this.exportAction = new Gtk.Action(StringTable.GetString117(), Mono.Unix.Catalog.GetString(StringTable.GetString118()), null, StringTable.GetString119());
            this.exportAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString118());
            w1.Add(this.exportAction, null);
            this.importAction = new Gtk.Action(StringTable.GetString120(), Mono.Unix.Catalog.GetString(StringTable.GetString121()), null, StringTable.GetString122());
            this.importAction.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString121());
            w1.Add(this.importAction, null);
            this.quitAction4 = new Gtk.Action(StringTable.GetString123(), Mono.Unix.Catalog.GetString(StringTable.GetString81()), null, StringTable.GetString124());
            this.quitAction4.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString81());
            w1.Add(this.quitAction4, null);
            this.websiteAction3 = new Gtk.Action(StringTable.GetString125(), Mono.Unix.Catalog.GetString(StringTable.GetString78()), null, StringTable.GetString79());
            this.websiteAction3.ShortLabel = Mono.Unix.Catalog.GetString(StringTable.GetString78());
            w1.Add(this.websiteAction3, null);
            // The group is inserted before AddUiFromString, so the UI manager can resolve the
            // action names used in the description.
            this.uiManager.InsertActionGroup(w1, 0);
            // Makes the actions' keyboard accelerators work in this window.
            this.AddAccelGroup(this.uiManager.AccelGroup);
            this.Name = StringTable.GetString126();
            this.Title = Mono.Unix.Catalog.GetString(StringTable.GetString126());
            this.Icon = Gdk.Pixbuf.LoadFromResource(StringTable.GetString127());
            this.WindowPosition = Gtk.WindowPosition.Center;
            // The window cannot be resized; its size comes from DefaultWidth and DefaultHeight set
            // near the end.
            this.Resizable = false;
            this.AllowGrow = false;
            this.mainBox = new Gtk.VBox();
            this.mainBox.Name = StringTable.GetString128();
            this.bannerImage = new Gtk.Image();
            this.bannerImage.Name = StringTable.GetString129();
            this.bannerImage.Pixbuf = Gdk.Pixbuf.LoadFromResource(StringTable.GetString130());
            this.mainBox.Add(this.bannerImage);
            // Box children are configured through BoxChild after adding: Position fixes the order,
            // and Expand and Fill set to false keep the banner at its natural size.
            Gtk.Box.BoxChild w2 = ((Gtk.Box.BoxChild)(this.mainBox[this.bannerImage]));
            w2.Position = 0;
            w2.Expand = false;
            w2.Fill = false;
            // Builds the menus and toolbar from the UI description; GetWidget then fetches the
            // toolbar by its path in that description.
            this.uiManager.AddUiFromString(StringTable.GetString131());
            this.mainToolbar = ((Gtk.Toolbar)(this.uiManager.GetWidget(StringTable.GetString132())));
            this.mainToolbar.Name = StringTable.GetString133();
            this.mainToolbar.ShowArrow = false;
            this.mainBox.Add(this.mainToolbar);
            Gtk.Box.BoxChild w3 = ((Gtk.Box.BoxChild)(this.mainBox[this.mainToolbar]));
            w3.Position = 1;
            w3.Expand = false;
            w3.Fill = false;
            w3.Padding = 1;
            this.toolbarSeparator = new Gtk.HSeparator();
            this.toolbarSeparator.Name = StringTable.GetString134();
            this.mainBox.Add(this.toolbarSeparator);
            Gtk.Box.BoxChild w4 = ((Gtk.Box.BoxChild)(this.mainBox[this.toolbarSeparator]));
            w4.Position = 2;
            w4.Expand = false;
            w4.Fill = false;
            this.contentBox = new Gtk.VBox();
            this.contentBox.Name = StringTable.GetString135();
            this.contentBox.Spacing = 3;
            this.contentBox.BorderWidth = 3;
            this.listBox = new Gtk.HBox();
            this.listBox.Name = StringTable.GetString136();
            this.listBox.Spacing = 8;
            this.listScrolledWindow = new Gtk.ScrolledWindow();
            this.listScrolledWindow.Name = StringTable.GetString137();
            this.listScrolledWindow.ShadowType = Gtk.ShadowType.In;
            // The list requests 200 by 320 pixels and scrolls inside listScrolledWindow.
            // SearchColumn 0 makes type-ahead search match the first column, which holds the file
            // path.
            this.fileTreeView = new Gtk.TreeView();
            this.fileTreeView.WidthRequest = 200;
            this.fileTreeView.HeightRequest = 320;
            this.fileTreeView.CanFocus = true;
            this.fileTreeView.Name = StringTable.GetString138();
            this.fileTreeView.SearchColumn = 0;
            this.listScrolledWindow.Add(this.fileTreeView);
            this.listBox.Add(this.listScrolledWindow);
            Gtk.Box.BoxChild w7 = ((Gtk.Box.BoxChild)(this.listBox[this.listScrolledWindow]));
            w7.Position = 0;
            this.contentBox.Add(this.listBox);
            Gtk.Box.BoxChild w8 = ((Gtk.Box.BoxChild)(this.contentBox[this.listBox]));
            w8.Position = 0;
            w8.Padding = 9;
            this.mainBox.Add(this.contentBox);
            Gtk.Box.BoxChild w9 = ((Gtk.Box.BoxChild)(this.mainBox[this.contentBox]));
            w9.Position = 3;
            w9.Padding = 3;
            this.listSeparator = new Gtk.HSeparator();
            this.listSeparator.Name = StringTable.GetString139();
            this.mainBox.Add(this.listSeparator);
            Gtk.Box.BoxChild w10 = ((Gtk.Box.BoxChild)(this.mainBox[this.listSeparator]));
            w10.Position = 4;
            w10.Expand = false;
            w10.Fill = false;
            // Button row: the info label is packed at the start, and the hint label, the clear,
            // browse and open buttons and their separators are packed from the end. With PackType
            // End, the lowest position ends up furthest right, so the hint label sits at the right
            // edge and the open button leftmost of the group.
            this.buttonBox = new Gtk.HBox();
            this.buttonBox.Name = StringTable.GetString140();
            this.buttonBox.Spacing = 6;
            this.infoLabel = new Gtk.Label();
            this.infoLabel.Name = StringTable.GetString141();
            this.infoLabel.Xalign = 0.02F;
            this.infoLabel.LabelProp = Mono.Unix.Catalog.GetString(StringTable.GetString142());
            this.buttonBox.Add(this.infoLabel);
            Gtk.Box.BoxChild w11 = ((Gtk.Box.BoxChild)(this.buttonBox[this.infoLabel]));
            w11.Position = 0;
            w11.Expand = false;
            w11.Fill = false;
            w11.Padding = 6;
            this.hintLabel = new Gtk.Label();
            this.hintLabel.Name = StringTable.GetString143();
            this.hintLabel.Xalign = 0.02F;
            this.hintLabel.LabelProp = Mono.Unix.Catalog.GetString(StringTable.GetString144());
            this.buttonBox.Add(this.hintLabel);
            Gtk.Box.BoxChild w12 = ((Gtk.Box.BoxChild)(this.buttonBox[this.hintLabel]));
            w12.PackType = Gtk.PackType.End;
            w12.Position = 2;
            w12.Expand = false;
            w12.Fill = false;
            this.clearButton = new Gtk.Button();
            this.clearButton.CanFocus = true;
            this.clearButton.Name = StringTable.GetString145();
            this.clearButton.FocusOnClick = false;
            this.clearButton.Label = Mono.Unix.Catalog.GetString(StringTable.GetString146());
            Gtk.Image w13 = new Gtk.Image();
            // The clear, browse and open buttons all load the same icon id.
            w13.Pixbuf = IconLoader.LoadIconOrFallback(this, StringTable.GetString89(), IconSize.Menu);
            this.clearButton.Image = w13;
            this.buttonBox.Add(this.clearButton);
            Gtk.Box.BoxChild w14 = ((Gtk.Box.BoxChild)(this.buttonBox[this.clearButton]));
            w14.PackType = Gtk.PackType.End;
            w14.Position = 3;
            w14.Expand = false;
            w14.Fill = false;
            this.clearSeparator = new Gtk.VSeparator();
            this.clearSeparator.Name = StringTable.GetString147();
            this.buttonBox.Add(this.clearSeparator);
            Gtk.Box.BoxChild w15 = ((Gtk.Box.BoxChild)(this.buttonBox[this.clearSeparator]));
            w15.PackType = Gtk.PackType.End;
            w15.Position = 4;
            w15.Expand = false;
            w15.Fill = false;
            this.browseFolderButton = new Gtk.Button();
            this.browseFolderButton.CanFocus = true;
            this.browseFolderButton.Name = StringTable.GetString148();
            this.browseFolderButton.FocusOnClick = false;
            this.browseFolderButton.Label = Mono.Unix.Catalog.GetString(StringTable.GetString149());
            Gtk.Image w16 = new Gtk.Image();
            w16.Pixbuf = IconLoader.LoadIconOrFallback(this, StringTable.GetString89(), IconSize.Menu);
            this.browseFolderButton.Image = w16;
            this.buttonBox.Add(this.browseFolderButton);
            Gtk.Box.BoxChild w17 = ((Gtk.Box.BoxChild)(this.buttonBox[this.browseFolderButton]));
            w17.PackType = Gtk.PackType.End;
            w17.Position = 5;
            w17.Expand = false;
            w17.Fill = false;
            this.browseSeparator = new Gtk.VSeparator();
            this.browseSeparator.Name = StringTable.GetString150();
            this.buttonBox.Add(this.browseSeparator);
            Gtk.Box.BoxChild w18 = ((Gtk.Box.BoxChild)(this.buttonBox[this.browseSeparator]));
            w18.PackType = Gtk.PackType.End;
            w18.Position = 6;
            w18.Expand = false;
            w18.Fill = false;
            this.openFileButton = new Gtk.Button();
            this.openFileButton.CanFocus = true;
            this.openFileButton.Name = StringTable.GetString151();
            this.openFileButton.FocusOnClick = false;
            this.openFileButton.Label = Mono.Unix.Catalog.GetString(StringTable.GetString152());
            Gtk.Image w19 = new Gtk.Image();
            w19.Pixbuf = IconLoader.LoadIconOrFallback(this, StringTable.GetString89(), IconSize.Menu);
            this.openFileButton.Image = w19;
            this.buttonBox.Add(this.openFileButton);
            Gtk.Box.BoxChild w20 = ((Gtk.Box.BoxChild)(this.buttonBox[this.openFileButton]));
            w20.PackType = Gtk.PackType.End;
            w20.Position = 7;
            w20.Expand = false;
            w20.Fill = false;
            this.mainBox.Add(this.buttonBox);
            Gtk.Box.BoxChild w21 = ((Gtk.Box.BoxChild)(this.mainBox[this.buttonBox]));
            w21.Position = 5;
            w21.Expand = false;
            w21.Fill = false;
            this.statusSeparator = new Gtk.HSeparator();
            this.statusSeparator.Name = StringTable.GetString153();
            this.mainBox.Add(this.statusSeparator);
            Gtk.Box.BoxChild w22 = ((Gtk.Box.BoxChild)(this.mainBox[this.statusSeparator]));
            w22.Position = 6;
            w22.Expand = false;
            w22.Fill = false;
            w22.Padding = 6;
            this.statusLabel = new Gtk.Label();
            this.statusLabel.Name = StringTable.GetString154();
            this.statusLabel.LabelProp = Mono.Unix.Catalog.GetString(StringTable.GetString155());
            this.statusLabel.Justify = Gtk.Justification.Center;
            this.mainBox.Add(this.statusLabel);
            Gtk.Box.BoxChild w23 = ((Gtk.Box.BoxChild)(this.mainBox[this.statusLabel]));
            w23.Position = 7;
            w23.Expand = false;
            w23.Fill = false;
            w23.Padding = 9;
            this.footerSeparator = new Gtk.HSeparator();
            this.footerSeparator.Name = StringTable.GetString156();
            this.mainBox.Add(this.footerSeparator);
            Gtk.Box.BoxChild w24 = ((Gtk.Box.BoxChild)(this.mainBox[this.footerSeparator]));
            w24.Position = 8;
            w24.Expand = false;
            w24.Fill = false;
            // The footer row sits inside an EventBox because an HBox has no window of its own to
            // paint. The EventBox's background is the colour that shows around the footer buttons.
            this.footerEventBox = new Gtk.EventBox();
            this.footerEventBox.Name = StringTable.GetString157();
            this.footerBox = new Gtk.HBox();
            this.footerBox.Name = StringTable.GetString158();
            this.footerBox.Spacing = 6;
            this.footerBox.BorderWidth = 7;
            this.websiteButton = new Gtk.Button();
            this.websiteButton.CanFocus = true;
            this.websiteButton.Name = StringTable.GetString159();
            this.websiteButton.UseUnderline = true;
            this.websiteButton.BorderWidth = 5;
            this.websiteButton.Label = Mono.Unix.Catalog.GetString(StringTable.GetString160());
            Gtk.Image w25 = new Gtk.Image();
            w25.Pixbuf = IconLoader.LoadIconOrFallback(this, StringTable.GetString79(), IconSize.Menu);
            this.websiteButton.Image = w25;
            this.footerBox.Add(this.websiteButton);
            Gtk.Box.BoxChild w26 = ((Gtk.Box.BoxChild)(this.footerBox[this.websiteButton]));
            w26.Position = 0;
            w26.Expand = false;
            w26.Fill = false;
            w26.Padding = 5;
            this.footerButtonSeparator = new Gtk.VSeparator();
            this.footerButtonSeparator.Name = StringTable.GetString161();
            this.footerBox.Add(this.footerButtonSeparator);
            Gtk.Box.BoxChild w27 = ((Gtk.Box.BoxChild)(this.footerBox[this.footerButtonSeparator]));
            w27.Position = 1;
            w27.Expand = false;
            w27.Fill = false;
            this.settingsButton = new Gtk.Button();
            this.settingsButton.CanFocus = true;
            this.settingsButton.Name = StringTable.GetString162();
            this.settingsButton.UseUnderline = true;
            this.settingsButton.BorderWidth = 5;
            this.settingsButton.Label = Mono.Unix.Catalog.GetString(StringTable.GetString75());
            Gtk.Image w28 = new Gtk.Image();
            w28.Pixbuf = IconLoader.LoadIconOrFallback(this, StringTable.GetString163(), IconSize.Menu);
            this.settingsButton.Image = w28;
            this.footerBox.Add(this.settingsButton);
            Gtk.Box.BoxChild w29 = ((Gtk.Box.BoxChild)(this.footerBox[this.settingsButton]));
            w29.Position = 2;
            w29.Expand = false;
            w29.Fill = false;
            this.filterButton = new Gtk.Button();
            this.filterButton.CanFocus = true;
            this.filterButton.Name = StringTable.GetString164();
            this.filterButton.UseUnderline = true;
            this.filterButton.BorderWidth = 5;
            this.filterButton.Label = Mono.Unix.Catalog.GetString(StringTable.GetString165());
            Gtk.Image w30 = new Gtk.Image();
            w30.Pixbuf = IconLoader.LoadIconOrFallback(this, StringTable.GetString166(), IconSize.Menu);
            this.filterButton.Image = w30;
            this.footerBox.Add(this.filterButton);
            Gtk.Box.BoxChild w31 = ((Gtk.Box.BoxChild)(this.footerBox[this.filterButton]));
            // Packed from the end, the filter button sits at the right edge of the footer, while
            // the website and settings buttons stay at the left.
            w31.PackType = Gtk.PackType.End;
            w31.Position = 3;
            w31.Expand = false;
            w31.Fill = false;
            w31.Padding = 5;
            this.footerEventBox.Add(this.footerBox);
            this.mainBox.Add(this.footerEventBox);
            Gtk.Box.BoxChild w33 = ((Gtk.Box.BoxChild)(this.mainBox[this.footerEventBox]));
            w33.Position = 9;
            w33.Expand = false;
            w33.Fill = false;
            this.Add(this.mainBox);
            // ShowAll makes every widget visible. LoadRegistration later hides footer buttons when
            // the registration check passes.
            if ((this.Child != null))
            {
                this.Child.ShowAll();
            }
            this.DefaultWidth = 723;
            this.DefaultHeight = 637;
            this.Show();
            // Several entries share one handler: the three open-file actions and the open button,
            // the three filter actions and the filter button, the four quit actions, and the three
            // website actions and the website button. Changing a handler changes every entry that
            // uses it.
            this.DeleteEvent += new Gtk.DeleteEventHandler(this.OnWindowDeleted);
            this.helpAction.Activated += new System.EventHandler(this.OnHelpClicked);
            this.linkOneAction.Activated += new System.EventHandler(this.OnLinkOneClicked);
            this.openFileAction.Activated += new System.EventHandler(this.OnOpenFileClicked);
            this.filterAction.Activated += new System.EventHandler(this.OnFilterClicked);
            this.quitAction.Activated += new System.EventHandler(this.OnQuitClicked);
            this.documentationAction.Activated += new System.EventHandler(this.OnOpenDocumentation);
            this.websiteAction.Activated += new System.EventHandler(this.OnWebsiteClicked);
            this.settingsAction.Activated += new System.EventHandler(this.OnSettingsClicked);
            this.openFileAction2.Activated += new System.EventHandler(this.OnOpenFileClicked);
            this.filterAction2.Activated += new System.EventHandler(this.OnFilterClicked);
            this.websiteAction2.Activated += new System.EventHandler(this.OnWebsiteClicked);
            this.settingsAction2.Activated += new System.EventHandler(this.OnSettingsClicked);
            this.documentationAction2.Activated += new System.EventHandler(this.OnOpenDocumentation);
            this.quitAction2.Activated += new System.EventHandler(this.OnQuitClicked);
            this.linkTwoAction.Activated += new System.EventHandler(this.OnLinkTwoClicked);
            this.quitAction3.Activated += new System.EventHandler(this.OnQuitClicked);
            this.openFileAction3.Activated += new System.EventHandler(this.OnOpenFileClicked);
            this.filterAction3.Activated += new System.EventHandler(this.OnFilterClicked);
            this.exportAction.Activated += new System.EventHandler(this.OnExportClicked);
            this.importAction.Activated += new System.EventHandler(this.OnImportClicked);
            this.quitAction4.Activated += new System.EventHandler(this.OnQuitClicked);
            this.websiteAction3.Activated += new System.EventHandler(this.OnWebsiteClicked);
            // The three buttons in the row under the list: add single files, scan a folder, and
            // clear the list.
            this.openFileButton.Clicked += new System.EventHandler(this.OnOpenFileClicked);
            this.browseFolderButton.Clicked += new System.EventHandler(this.OnBrowseFolderClicked);
            this.clearButton.Clicked += new System.EventHandler(this.OnClearClicked);
            this.websiteButton.Clicked += new System.EventHandler(this.OnWebsiteClicked);
            this.settingsButton.Clicked += new System.EventHandler(this.OnSettingsClicked);
            this.filterButton.Clicked += new System.EventHandler(this.OnFilterClicked);
		}
	}
}
