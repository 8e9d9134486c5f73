/*
 * Adds two embedded images as named icon sets in a factory placed on the default search list; the
 * static flag makes every later call do nothing.
 */
using Gtk;
using System.Security.Cryptography;
using App.Strings;

namespace MailImport {
	internal class IconRegistry {
		static bool registered = false;
		internal static void RegisterIcons(Gtk.Widget widget) {
			if(!IconRegistry.registered) {
				IconRegistry.registered = true;
				IconFactory factory = new IconFactory();
				IconSet firstSet = new IconSet(Gdk.Pixbuf.LoadFromResource(StringTable.GetString663()));
				factory.Add(StringTable.GetString119(), firstSet);
				IconSet secondSet = new IconSet(Gdk.Pixbuf.LoadFromResource(StringTable.GetString664()));
				factory.Add(StringTable.GetString122(), secondSet);
				factory.AddDefault();
			}
		}
	}
}
