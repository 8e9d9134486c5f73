/*
 * Builds the registration dialog: a name row and a code row, each an entry between a caption and a
 * hint, with a status label below. All of it sits inside an event box in the dialog's content
 * area. Cancel is an action widget that answers with ResponseType.Cancel, while Submit is packed
 * by hand and acts only through OnSubmitClicked.
 */
using App.Strings;

namespace MailImport
{
	public partial class RegistrationDialog
	{
		protected virtual void Build()
		{
			// An EventBox has its own window, so it can take a background or receive events; here
			// it only wraps mainBox.
			this.headerBox = new Gtk.EventBox();
			this.mainBox = new Gtk.VBox();
			this.mainBox.Spacing = 6;
			this.mainBox.BorderWidth = 12;
			this.nameRow = new Gtk.HBox();
			this.nameRow.Spacing = 6;
			this.nameLabel = new Gtk.Label(Mono.Unix.Catalog.GetString(StringTable.GetString167()));
			this.nameRow.PackStart(this.nameLabel, false, false, 0);
			this.nameEntry = new Gtk.Entry();
			this.nameEntry.CanFocus = true;
			this.nameRow.PackStart(this.nameEntry, true, true, 0);
			this.nameHintLabel = new Gtk.Label(Mono.Unix.Catalog.GetString(StringTable.GetString168()));
			this.nameRow.PackStart(this.nameHintLabel, false, false, 0);
			this.mainBox.PackStart(this.nameRow, false, false, 0);
			this.codeRow = new Gtk.HBox();
			this.codeRow.Spacing = 6;
			this.codeLabel = new Gtk.Label(Mono.Unix.Catalog.GetString(StringTable.GetString169()));
			this.codeRow.PackStart(this.codeLabel, false, false, 0);
			this.codeEntry = new Gtk.Entry();
			this.codeEntry.CanFocus = true;
			this.codeRow.PackStart(this.codeEntry, true, true, 0);
			this.codeHintLabel = new Gtk.Label(Mono.Unix.Catalog.GetString(StringTable.GetString170()));
			this.codeRow.PackStart(this.codeHintLabel, false, false, 0);
			this.mainBox.PackStart(this.codeRow, false, false, 0);
			this.statusLabel = new Gtk.Label(Mono.Unix.Catalog.GetString(StringTable.GetString171()));
			// A padding of 6 adds space above and below the status label, on top of the box's
			// spacing.
			this.mainBox.PackStart(this.statusLabel, false, false, 6);
			this.headerBox.Add(this.mainBox);
			this.VBox.PackStart(this.headerBox, true, true, 0);
			this.cancelButton = new Gtk.Button(Mono.Unix.Catalog.GetString(StringTable.GetString172()));
			this.cancelButton.CanFocus = true;
			// A click emits the dialog's response with ResponseType.Cancel, so a running Run
			// returns Cancel without any handler in this code.
			this.AddActionWidget(this.cancelButton, Gtk.ResponseType.Cancel);
			this.submitButton = new Gtk.Button(Mono.Unix.Catalog.GetString(StringTable.GetString173()));
			this.submitButton.CanFocus = true;
			// Packed directly rather than as an action widget, so a click emits no dialog response
			// and only OnSubmitClicked runs.
			this.ActionArea.PackStart(this.submitButton, false, false, 0);
			if ((this.Child != null))
			{
				this.Child.ShowAll();
			}
			// Sets only the initial width; the height follows the content.
			this.DefaultWidth = 480;
			this.submitButton.Clicked += new System.EventHandler(this.OnSubmitClicked);
		}
	}
}
