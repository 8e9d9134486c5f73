/*
 * Holds one registration record as flat strings: a machine id, who registered, a product and
 * edition, an expiry, an activation key, a status and the raw XML. Nothing is parsed or validated,
 * and each setter stores its value as given. The user name, e-mail, company and raw XML have no
 * getter, so they cannot be read back through this class.
 */
namespace MailImport {
	public class RegistrationInfo {
		string machineId;
		string userName;
		string email;
		string company;
		string product;
		string edition;
		/// <summary>
		/// A plain string, so no date format or range is enforced when it is stored.
		/// </summary>
		string expiry;
		string activationKey;
		string status;
		string rawXml;
		public void SetMachineId(string value) {
			this.machineId = value;
		}
		public string GetMachineId() {
			return this.machineId;
		}
		public void SetUserName(string value) {
			this.userName = value;
		}
		public void SetEmail(string value) {
			this.email = value;
		}
		public void SetCompany(string value) {
			this.company = value;
		}
		public void SetProduct(string value) {
			this.product = value;
		}
		public string GetProduct() {
			return this.product;
		}
		public void SetEdition(string value) {
			this.edition = value;
		}
		public string GetEdition() {
			return this.edition;
		}
		public void SetExpiry(string value) {
			this.expiry = value;
		}
		public string GetExpiry() {
			return this.expiry;
		}
		public void SetActivationKey(string value) {
			this.activationKey = value;
		}
		public string GetActivationKey() {
			return this.activationKey;
		}
		public void SetStatus(string value) {
			this.status = value;
		}
		public string GetStatus() {
			return this.status;
		}
		public void SetRawXml(string value) {
			this.rawXml = value;
		}
	}
}
