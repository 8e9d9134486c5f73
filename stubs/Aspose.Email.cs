// Replacement for Aspose.Email (a paid library that is not used here), with only the members that the program names.
// Mbox reading and EML writing hand on to MimeKit, the IMAP client to MailKit. The library licence is always refused.
using System;
using System.Collections.Generic;
using System.IO;
using MailKit;
using MailKit.Security;
using MimeKit;

namespace Aspose.Email
{
	public class License
	{
		public void SetLicense(Stream stream) {
			throw new InvalidOperationException("Refused: this replacement applies no library licence.");
		}
	}

	public class MailMessage
	{
		internal readonly MimeMessage Message;
		internal MailMessage(MimeMessage message) {
			this.Message = message;
		}
		public string Subject {
			get { return this.Message.Subject; }
		}
	}

	public enum MailMessageSaveType
	{
		EmlFormat
	}

	// Only EML is written, so every save option is the EML one.
	public class SaveOptions
	{
		public static SaveOptions DefaultEml {
			get { return new SaveOptions(); }
		}
		public static SaveOptions CreateSaveOptions(MailMessageSaveType type) {
			return new SaveOptions();
		}
	}
}

namespace Aspose.Email.Storage.Mbox
{
	public class MboxrdStorageReader : IDisposable
	{
		readonly string path;
		readonly FileStream stream;
		readonly MimeParser parser;

		// The flag is the caller's and changes nothing here.
		public MboxrdStorageReader(string path, bool flag) {
			this.path = path;
			this.stream = File.OpenRead(path);
			this.parser = new MimeParser(this.stream, MimeFormat.Mbox);
		}
		public void Dispose() {
			this.stream.Dispose();
		}
		// Parses the whole file once; a file that is not an mbox throws a FormatException.
		public int GetTotalItemsCount() {
			using (FileStream stream = File.OpenRead(this.path)) {
				MimeParser counter = new MimeParser(stream, MimeFormat.Mbox);
				int count = 0;
				for (; !counter.IsEndOfStream; count++) counter.ParseMessage();
				return count;
			}
		}
		public MailMessage ReadNextMessage() {
			return this.parser.IsEndOfStream ? null : new MailMessage(this.parser.ParseMessage());
		}
	}
}

namespace Aspose.Email.Storage.Pst
{
	// Named only by fields that nothing uses.
	public class PersonalStorage
	{
	}
	public class FolderInfo
	{
	}
}

namespace Aspose.Email.Mapi
{
	public class MapiMessage
	{
		readonly MimeMessage message;
		MapiMessage(MimeMessage message) {
			this.message = message;
		}
		public static MapiMessage FromMailMessage(MailMessage mail) {
			return new MapiMessage(mail.Message);
		}
		public string Subject {
			get { return this.message.Subject; }
		}
		public DateTime DeliveryTime {
			get { return this.message.Date.UtcDateTime; }
		}
		public void Save(string path, SaveOptions options) {
			// The options are ignored, and the message is always written as MIME text, whereas
			// Aspose writes the format that the options name.
			this.message.WriteTo(path);
		}
		// A mail message is no other kind of item: the caller's cast to one fails.
		public object ToMapiMessageItem() {
			return this;
		}
	}

	// The classes below are named only by code that nothing runs: plain properties.
	public class MapiAttachment
	{
		public string FileName { get; set; }
		public byte[] BinaryData { get; set; }
	}
	public class MapiCalendar
	{
		public string Body { get; set; }
		public string Subject { get; set; }
		public string Location { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime EndDate { get; set; }
		public List<MapiAttachment> Attachments { get; set; }
	}
	public class MapiNote
	{
		public string Body { get; set; }
		public string Subject { get; set; }
	}
	public class MapiTask
	{
		public string Body { get; set; }
		public string Subject { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime DueDate { get; set; }
		public List<MapiAttachment> Attachments { get; set; }
	}
	public class MapiContact
	{
		public string Body { get; set; }
		public ContactName NameInfo { get; set; }
		public ContactProfession ProfessionalInfo { get; set; }
		public ContactPersonal PersonalInfo { get; set; }
		public ContactAddresses PhysicalAddresses { get; set; }
		public ContactElectronicAddresses ElectronicAddresses { get; set; }
		public ContactTelephones Telephones { get; set; }
	}
	public class ContactName
	{
		public string DisplayName { get; set; }
		public string GivenName { get; set; }
		public string MiddleName { get; set; }
		public string Surname { get; set; }
		public string Initials { get; set; }
		public string Nickname { get; set; }
	}
	public class ContactProfession
	{
		public string CompanyName { get; set; }
		public string DepartmentName { get; set; }
		public string ManagerName { get; set; }
		public string OfficeLocation { get; set; }
		public string Profession { get; set; }
		public string Title { get; set; }
		public string Assistant { get; set; }
	}
	public class ContactPersonal
	{
		public string PersonalHomePage { get; set; }
		public string BusinessHomePage { get; set; }
		public string SpouseName { get; set; }
	}
	public class ContactAddresses
	{
		public ContactAddress HomeAddress { get; set; }
		public ContactAddress WorkAddress { get; set; }
		public ContactAddress OtherAddress { get; set; }
	}
	public class ContactAddress
	{
		public string Address { get; set; }
		public string City { get; set; }
		public string Country { get; set; }
		public string CountryCode { get; set; }
		public string PostalCode { get; set; }
		public string PostOfficeBox { get; set; }
		public string StateOrProvince { get; set; }
		public string Street { get; set; }
	}
	public class ContactElectronicAddresses
	{
		public ContactElectronicAddress Email1 { get; set; }
		public ContactElectronicAddress Email2 { get; set; }
		public ContactElectronicAddress Email3 { get; set; }
		public ContactElectronicAddress HomeFax { get; set; }
		public ContactElectronicAddress BusinessFax { get; set; }
	}
	public class ContactElectronicAddress
	{
		public string DisplayName { get; set; }
		public string EmailAddress { get; set; }
		public string FaxNumber { get; set; }
	}
	public class ContactTelephones
	{
		public string AssistantTelephoneNumber { get; set; }
		public string Business2TelephoneNumber { get; set; }
		public string BusinessTelephoneNumber { get; set; }
		public string CallbackTelephoneNumber { get; set; }
		public string CarTelephoneNumber { get; set; }
		public string CompanyMainTelephoneNumber { get; set; }
		public string Home2TelephoneNumber { get; set; }
		public string HomeTelephoneNumber { get; set; }
		public string IsdnNumber { get; set; }
		public string MobileTelephoneNumber { get; set; }
		public string OtherTelephoneNumber { get; set; }
		public string PagerTelephoneNumber { get; set; }
		public string PrimaryTelephoneNumber { get; set; }
		public string RadioTelephoneNumber { get; set; }
		public string TelexNumber { get; set; }
		public string TtyTddPhoneNumber { get; set; }
	}
}

namespace Aspose.Email.Clients
{
	// The library's own values.
	public enum SecurityOptions
	{
		None = 1,
		SSLExplicit = 2,
		SSLImplicit = 4,
		Auto = 7
	}
}

namespace Aspose.Email.Clients.Imap
{
	public class ImapFolderInfo
	{
		// The folder's full name on the server.
		public string Name { get; private set; }
		internal ImapFolderInfo(string name) {
			this.Name = name;
		}
	}

	public class ImapFolderInfoCollection : List<ImapFolderInfo>
	{
	}

	// Connects and logs in on the first command that needs the server, so connection and login errors are thrown there.
	public class ImapClient : IDisposable
	{
		readonly MailKit.Net.Imap.ImapClient client = new MailKit.Net.Imap.ImapClient();
		public string Host { get; set; }
		public int Port { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		public SecurityOptions SecurityOptions { get; set; }
		public ImapFolderInfo CurrentFolder { get; private set; }

		MailKit.Net.Imap.ImapClient Session() {
			if (!this.client.IsConnected) this.client.Connect(this.Host, this.Port, this.SocketOptions());
			if (!this.client.IsAuthenticated) this.client.Authenticate(this.Username, this.Password);
			return this.client;
		}
		SecureSocketOptions SocketOptions() {
			switch (this.SecurityOptions) {
				case SecurityOptions.None: return SecureSocketOptions.None;
				case SecurityOptions.SSLExplicit: return SecureSocketOptions.StartTls;
				case SecurityOptions.SSLImplicit: return SecureSocketOptions.SslOnConnect;
				case SecurityOptions.Auto: return SecureSocketOptions.Auto;
				default: return SecureSocketOptions.StartTlsWhenAvailable;
			}
		}
		IMailFolder Root() {
			return this.Session().GetFolder(this.client.PersonalNamespaces[0]);
		}
		IMailFolder Folder(string name) {
			return this.Session().GetFolder(name);
		}
		public char Delimiter {
			get { return this.Root().DirectorySeparator; }
		}
		public ImapFolderInfoCollection ListFolders() {
			ImapFolderInfoCollection folders = new ImapFolderInfoCollection();
			foreach (IMailFolder folder in this.Session().GetFolders(this.client.PersonalNamespaces[0])) folders.Add(new ImapFolderInfo(folder.FullName));
			return folders;
		}
		public bool ExistFolder(string name) {
			try {
				this.Folder(name);
				return true;
			} catch (FolderNotFoundException) {
				return false;
			}
		}
		// Creates the last level of the name under its parent, which must exist.
		public void CreateFolder(string name) {
			int split = name.LastIndexOf(this.Delimiter);
			IMailFolder parent = split < 0 ? this.Root() : this.Folder(name.Substring(0, split));
			parent.Create(name.Substring(split + 1), true);
		}
		public ImapFolderInfo GetFolderInfo(string name) {
			return new ImapFolderInfo(this.Folder(name).FullName);
		}
		public void SelectFolder(string name) {
			this.Folder(name).Open(FolderAccess.ReadWrite);
			this.CurrentFolder = new ImapFolderInfo(name);
		}
		public void SubscribeFolder(string name) {
			this.Folder(name).Subscribe();
		}
		public void AppendMessage(string folderName, string fileName) {
			this.Folder(folderName).Append(new AppendRequest(MimeMessage.Load(fileName)));
		}
		// Closes the connection.
		public void Dispose() {
			this.client.Dispose();
		}
	}
}
