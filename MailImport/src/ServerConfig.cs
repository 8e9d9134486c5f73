/*
 * Holds product settings as plain strings: a product name and version, several web addresses and a
 * contact address. Values are stored exactly as given, with no check that a URL is well formed.
 * Only the website, help and two link URLs have getters, so the other fields can be set but not
 * read back through this class.
 */
namespace MailImport {
	public class ServerConfig {
		string productName;
		string version;
		string websiteUrl;
		string purchaseUrl;
		string supportUrl;
		string helpUrl;
		string linkOneUrl;
		string linkTwoUrl;
		string updateUrl;
		string contactEmail;
		public void SetProductName(string value) {
			this.productName = value;
		}
		public void SetVersion(string value) {
			this.version = value;
		}
		public void SetWebsiteUrl(string value) {
			this.websiteUrl = value;
		}
		public string GetWebsiteUrl() {
			return this.websiteUrl;
		}
		public void SetPurchaseUrl(string value) {
			this.purchaseUrl = value;
		}
		public void SetSupportUrl(string value) {
			this.supportUrl = value;
		}
		public void SetHelpUrl(string value) {
			this.helpUrl = value;
		}
		public string GetHelpUrl() {
			return this.helpUrl;
		}
		public void SetLinkOneUrl(string value) {
			this.linkOneUrl = value;
		}
		public string GetLinkOneUrl() {
			return this.linkOneUrl;
		}
		public void SetLinkTwoUrl(string value) {
			this.linkTwoUrl = value;
		}
		public string GetLinkTwoUrl() {
			return this.linkTwoUrl;
		}
		public void SetUpdateUrl(string value) {
			this.updateUrl = value;
		}
		public void SetContactEmail(string value) {
			this.contactEmail = value;
		}
	}
}
