/*
 * Holds the state for one mbox file queued for import: where the file lives, how many items it
 * holds (kept as text), the mbox reader opened on it and its row in a GTK tree. Nothing is checked
 * or derived, and each setter stores its value as given. The row has only a setter, so it cannot
 * be read back through this class.
 */
using Gtk;
using Aspose.Email.Storage.Mbox;

namespace MailImport {
	public class ImportItem {
		string filePath;
		string fileName;
		string itemCount;
		MboxrdStorageReader reader;
		TreeIter iter;
		public void SetFilePath(string value) {
			this.filePath = value;
		}
		public string GetFilePath() {
			return this.filePath;
		}
		public void SetFileName(string value) {
			this.fileName = value;
		}
		public string GetFileName() {
			return this.fileName;
		}
		public void SetItemCount(string value) {
			this.itemCount = value;
		}
		public string GetItemCount() {
			return this.itemCount;
		}
		public void SetReader(MboxrdStorageReader value) {
			this.reader = value;
		}
		public MboxrdStorageReader GetReader() {
			return this.reader;
		}
		public void SetIter(TreeIter value) {
			this.iter = value;
		}
	}
}
