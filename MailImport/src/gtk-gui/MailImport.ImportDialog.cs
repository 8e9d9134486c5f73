/*
 * Builds the import dialog's widget tree and wires its buttons. Every widget is packed into vbox1
 * inside the dialog's own VBox, in this order: a header image, a row of status labels, the
 * username and password rows, a row holding the advanced and test buttons, a connecting image and
 * a framed progress area. The Stop and Cancel buttons go in the action area. Build creates every
 * widget field it assigns, so those fields stay null until it has run.
 */
using App.Strings;

namespace MailImport
{
	public partial class ImportDialog
	{
		protected virtual void Build()
		{
			this.vbox1 = new Gtk.VBox();
			this.vboxTop = new Gtk.VBox();
			this.vboxTop.Spacing = 6;
			this.vboxTop.BorderWidth = 9;
			this.imageHeader = new Gtk.Image();
			this.vboxTop.PackStart(this.imageHeader, false, false, 0);
			this.hseparator1 = new Gtk.HSeparator();
			this.vboxTop.PackStart(this.hseparator1, false, false, 0);
			this.hbox7 = new Gtk.HBox();
			this.hbox7.Spacing = 6;
			// Catalog.GetString returns the translation for the current locale when one exists,
			// and the StringTable text otherwise.
			this.label1 = new Gtk.Label(Mono.Unix.Catalog.GetString(StringTable.GetString174()));
			this.hbox7.PackStart(this.label1, false, false, 0);
			// labelAlert and labelStatus start with no text, so at first the row shows only
			// label1.
			this.labelAlert = new Gtk.Label();
			this.hbox7.PackStart(this.labelAlert, false, false, 0);
			this.labelStatus = new Gtk.Label();
			// PackEnd places labelStatus at the right edge, apart from the labels packed from the
			// start.
			this.hbox7.PackEnd(this.labelStatus, false, false, 0);
			this.vboxTop.PackStart(this.hbox7, false, false, 0);
			this.hboxUsername = new Gtk.HBox();
			this.hboxUsername.Spacing = 6;
			this.label2 = new Gtk.Label(Mono.Unix.Catalog.GetString(StringTable.GetString175()));
			this.hboxUsername.PackStart(this.label2, false, false, 0);
			this.entryUsername = new Gtk.Entry();
			this.entryUsername.CanFocus = true;
			// Only the entry is packed with expand and fill, so it takes the row's spare width
			// while the empty label3 keeps its natural size.
			this.hboxUsername.PackStart(this.entryUsername, true, true, 0);
			this.label3 = new Gtk.Label();
			this.hboxUsername.PackStart(this.label3, false, false, 0);
			this.vboxTop.PackStart(this.hboxUsername, false, false, 0);
			this.hseparator2 = new Gtk.HSeparator();
			this.vboxTop.PackStart(this.hseparator2, false, false, 0);
			this.hboxPassword = new Gtk.HBox();
			this.hboxPassword.Spacing = 6;
			this.label4 = new Gtk.Label(Mono.Unix.Catalog.GetString(StringTable.GetString176()));
			this.hboxPassword.PackStart(this.label4, false, false, 0);
			this.entryPassword = new Gtk.Entry();
			this.entryPassword.CanFocus = true;
			// With Visibility false, the entry shows mask characters instead of the typed
			// password.
			this.entryPassword.Visibility = false;
			this.hboxPassword.PackStart(this.entryPassword, true, true, 0);
			this.label5 = new Gtk.Label();
			this.hboxPassword.PackStart(this.label5, false, false, 0);
			this.vboxTop.PackStart(this.hboxPassword, false, false, 0);
			this.hseparator3 = new Gtk.HSeparator();
			this.vboxTop.PackStart(this.hseparator3, false, false, 0);
			this.hbox5 = new Gtk.HBox();
			this.hbox5.Spacing = 6;
			this.label6 = new Gtk.Label();
			// The empty label6 expands, which pushes the buttons after it to the right end of the
			// row.
			this.hbox5.PackStart(this.label6, true, true, 0);
			// Its click goes to OnOpenLogClicked, which is wired at the end of Build.
			this.btnAdvancedSetting = new Gtk.Button(Mono.Unix.Catalog.GetString(StringTable.GetString177()));
			this.btnAdvancedSetting.CanFocus = true;
			this.hbox5.PackStart(this.btnAdvancedSetting, false, false, 0);
			this.vseparator1 = new Gtk.VSeparator();
			this.hbox5.PackStart(this.vseparator1, false, false, 0);
			this.btnTest = new Gtk.Button(Mono.Unix.Catalog.GetString(StringTable.GetString178()));
			this.btnTest.CanFocus = true;
			this.hbox5.PackStart(this.btnTest, false, false, 0);
			this.vboxTop.PackStart(this.hbox5, false, false, 0);
			this.hseparator4 = new Gtk.HSeparator();
			this.vboxTop.PackStart(this.hseparator4, false, false, 0);
			this.imageConnecting = new Gtk.Image();
			this.vboxTop.PackStart(this.imageConnecting, false, false, 0);
			this.hseparator5 = new Gtk.HSeparator();
			this.vboxTop.PackStart(this.hseparator5, false, false, 0);
			this.frame4 = new Gtk.Frame();
			this.frame4.ShadowType = Gtk.ShadowType.In;
			// Alignment (0, 0, 1, 1) puts the child at the top left and scales it to fill the
			// space, and the left padding of 12 indents the progress area inside the frame.
			this.GtkAlignment = new Gtk.Alignment(0F, 0F, 1F, 1F);
			this.GtkAlignment.LeftPadding = 12;
			this.vbox2 = new Gtk.VBox();
			this.vbox2.Spacing = 6;
			this.hbox3 = new Gtk.HBox();
			this.hbox3.Spacing = 6;
			this.lblProgress = new Gtk.Label(Mono.Unix.Catalog.GetString(StringTable.GetString179()));
			this.hbox3.PackStart(this.lblProgress, false, false, 0);
			this.vseparator2 = new Gtk.VSeparator();
			this.hbox3.PackStart(this.vseparator2, false, false, 0);
			this.progresslblprogress = new Gtk.Label();
			this.hbox3.PackStart(this.progresslblprogress, false, false, 0);
			this.vbox2.PackStart(this.hbox3, false, false, 0);
			this.hseparator6 = new Gtk.HSeparator();
			this.vbox2.PackStart(this.hseparator6, false, false, 0);
			this.hbox8 = new Gtk.HBox();
			this.label10 = new Gtk.Label();
			this.hbox8.PackStart(this.label10, false, false, 0);
			this.vbox2.PackStart(this.hbox8, false, false, 0);
			this.hseparator7 = new Gtk.HSeparator();
			this.vbox2.PackStart(this.hseparator7, false, false, 0);
			// The adjustment gives a range of 0 to 100 starting at 0, with a step of 1, a page of
			// 10 and a page size of 0.
			this.progressBar = new Gtk.ProgressBar(new Gtk.Adjustment(0, 0, 100, 1, 10, 0));
			this.vbox2.PackStart(this.progressBar, false, false, 0);
			this.GtkAlignment.Add(this.vbox2);
			this.frame4.Add(this.GtkAlignment);
			this.vboxTop.PackStart(this.frame4, false, false, 0);
			this.vbox1.PackStart(this.vboxTop, true, true, 0);
			// this.VBox is the dialog's content area, and packing vbox1 with expand and fill lets
			// it grow with the dialog.
			this.VBox.PackStart(this.vbox1, true, true, 0);
			// The cast expects the dialog's action area to be an HButtonBox; any other type would
			// throw InvalidCastException here.
			this.hbuttonbox1 = (Gtk.HButtonBox)this.ActionArea;
			this.btnStop = new Gtk.Button(Mono.Unix.Catalog.GetString(StringTable.GetString180()));
			this.btnStop.CanFocus = true;
			// The buttons are packed directly rather than added with AddActionWidget, so they emit
			// no dialog response, and only their Clicked handlers act on them.
			this.hbuttonbox1.PackStart(this.btnStop, false, false, 0);
			this.label9 = new Gtk.Label();
			// An empty label that sits between Stop and Cancel.
			this.hbuttonbox1.PackStart(this.label9, false, false, 0);
			this.btnCancel = new Gtk.Button(Mono.Unix.Catalog.GetString(StringTable.GetString440()));
			this.btnCancel.CanFocus = true;
			this.hbuttonbox1.PackStart(this.btnCancel, false, false, 0);
			// ShowAll makes every packed widget visible, but the dialog window itself is not shown
			// here.
			if ((this.Child != null))
			{
				this.Child.ShowAll();
			}
			// Sets only the initial width; the height comes from the packed content.
			this.DefaultWidth = 560;
			// The handlers are attached only after every widget exists, so none can fire on a
			// partly built dialog.
			this.btnTest.Clicked += new System.EventHandler(this.OnConnectClicked);
			this.btnStop.Clicked += new System.EventHandler(this.OnStopClicked);
			this.btnAdvancedSetting.Clicked += new System.EventHandler(this.OnOpenLogClicked);
			this.btnCancel.Clicked += new System.EventHandler(this.OnCloseClicked);
		}
	}
}
