/*
 * Gets an icon image for a stock id by trying the widget's style, then the default icon theme,
 * then one fixed fallback id, and finally drawing a substitute square image.
 */
using Gdk;
using Gtk;
using System;
using App.Strings;

namespace MailImport {
	internal class IconLoader {
		public static Gdk.Pixbuf LoadIconOrFallback(Gtk.Widget widget, string stockId, IconSize size) {
			Gdk.Pixbuf pixbuf = widget.RenderIcon(stockId, size, null);
			if(pixbuf != null) return pixbuf;
			// Converts the size enum to pixels; only the width is used, so the theme lookup and
			// the drawn image are square.
			Gtk.Icon.SizeLookup(size, out var width, out var height);
			try {
				return Gtk.IconTheme.Default.LoadIcon(stockId, width, 0);
			} catch(Exception) {
				// Retries once with the fallback id; if that id also fails, this branch is skipped
				// and the image below is drawn.
				if(stockId != StringTable.GetString665()) return LoadIconOrFallback(widget, StringTable.GetString665(), size);
				Gdk.Pixmap pixmap = new Gdk.Pixmap(Gdk.Screen.Default.RootWindow, width, width);
				Gdk.GC gc = new Gdk.GC(pixmap);
				gc.RgbFgColor = new Gdk.Color(255, 255, 255);
				pixmap.DrawRectangle(gc, true, 0, 0, width, width);
				gc.RgbFgColor = new Gdk.Color(0, 0, 0);
				pixmap.DrawRectangle(gc, false, 0, 0, width - 1, width - 1);
				gc.SetLineAttributes(3, Gdk.LineStyle.Solid, Gdk.CapStyle.Round, Gdk.JoinStyle.Round);
				gc.RgbFgColor = new Gdk.Color(255, 0, 0);
				// For width 16, the red lines run from 4,4 to 11,11 and from 11,4 to 4,11,
				// crossing inside the black border.
				pixmap.DrawLine(gc, width / 4, width / 4, width - 1 - width / 4, width - 1 - width / 4);
				pixmap.DrawLine(gc, width - 1 - width / 4, width / 4, width / 4, width - 1 - width / 4);
				return Gdk.Pixbuf.FromDrawable(pixmap, pixmap.Colormap, 0, 0, 0, 0, width, width);
			}
		}
	}
}
