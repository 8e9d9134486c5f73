/*
 * Pairs a folder name with the GTK tree row that is set for it; only the name can be read back.
 */
using Gtk;

namespace MailImport {
	public class FolderEntry {
		string name;
		TreeIter iter;
		public void SetName(string value) {
			this.name = value;
		}
		public string GetName() {
			return this.name;
		}
		public void SetIter(TreeIter value) {
			this.iter = value;
		}
	}
}
