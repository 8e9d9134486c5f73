// Replacement for Microsoft.Exchange.WebServices (not served here), whose Exchange server can't be had either:
// the mailbox is kept in the local mail server, reached through MailKit at the host and port of Url,
// with only the members that the program names.
using System;
using System.Collections.Generic;
using System.IO;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Security;
using MimeKit;

namespace Microsoft.Exchange.WebServices.Data
{
	public enum ExchangeVersion
	{
		Exchange2007_SP1,
		Exchange2010,
		Exchange2010_SP1,
		Exchange2010_SP2,
		Exchange2013,
		Exchange2013_SP1
	}

	public enum WellKnownFolderName
	{
		MsgFolderRoot,
		Inbox,
		Contacts,
		Calendar,
		Tasks,
		Notes
	}

	public enum MapiPropertyType
	{
		Integer,
		SystemTime
	}

	public enum BodyType
	{
		Text
	}

	public class WebCredentials
	{
		internal readonly string UserName;
		internal readonly string Password;
		public WebCredentials(string userName, string password) {
			this.UserName = userName;
			this.Password = password;
		}
	}

	// Every child is listed, whatever the page size.
	public class FolderView
	{
		public FolderView(int pageSize) {
		}
	}

	// The folder's full name on the mail server; the message folder root is the empty name.
	public class FolderId
	{
		internal readonly string Path;
		internal FolderId(string path) {
			this.Path = path;
		}
	}

	public class FindFoldersResults : List<Folder>
	{
	}

	public class ExchangeService
	{
		readonly ImapClient client = new ImapClient();
		public WebCredentials Credentials { get; set; }
		public Uri Url { get; set; }
		/// <summary>
		/// Stored only, so setting it true changes nothing here, whereas the EWS managed API then
		/// logs in with the current Windows user's credentials.
		/// </summary>
		public bool UseDefaultCredentials { get; set; }

		public ExchangeService() {
		}
		/// <summary>
		/// The version is ignored here; the EWS managed API sends it as the requested server
		/// version with each request.
		/// </summary>
		public ExchangeService(ExchangeVersion version) {
		}
		// Connects and logs in on the first call that needs the mailbox, so a wrong password throws there.
		internal IMailFolder Folder(FolderId id) {
			if (!this.client.IsConnected) this.client.Connect(this.Url.Host, this.Url.Port, SecureSocketOptions.StartTlsWhenAvailable);
			if (!this.client.IsAuthenticated) this.client.Authenticate(this.Credentials.UserName, this.Credentials.Password);
			return id.Path.Length == 0 ? this.client.GetFolder(this.client.PersonalNamespaces[0]) : this.client.GetFolder(id.Path);
		}
		internal static FolderId Id(WellKnownFolderName name) {
			switch (name) {
				case WellKnownFolderName.MsgFolderRoot: return new FolderId("");
				case WellKnownFolderName.Inbox: return new FolderId("INBOX");
				default: return new FolderId(name.ToString());
			}
		}
		public FindFoldersResults FindFolders(WellKnownFolderName parent, FolderView view) {
			return this.FindFolders(Id(parent), view);
		}
		public FindFoldersResults FindFolders(FolderId parentId, FolderView view) {
			FindFoldersResults results = new FindFoldersResults();
			foreach (IMailFolder child in this.Folder(parentId).GetSubfolders()) results.Add(new Folder(this, child));
			return results;
		}
	}

	public class Folder
	{
		readonly ExchangeService service;
		public string DisplayName { get; set; }
		public string FolderClass { get; set; }
		public FolderId Id { get; private set; }

		public Folder(ExchangeService service) {
			this.service = service;
		}
		internal Folder(ExchangeService service, IMailFolder folder) : this(service) {
			this.DisplayName = folder.Name;
			this.Id = new FolderId(folder.FullName);
		}
		public static Folder Bind(ExchangeService service, WellKnownFolderName name) {
			return new Folder(service, service.Folder(ExchangeService.Id(name)));
		}
		// Creates the folder as a child of the parent and takes its id.
		public void Save(FolderId parentId) {
			// FolderClass is ignored here, while EWS creates the folder with the class that is
			// set.
			this.Id = new FolderId(this.service.Folder(parentId).Create(this.DisplayName, true).FullName);
		}
	}

	public class MessageBody
	{
		/// <summary>
		/// The type and text are dropped, so an item's body is never stored, whereas the EWS
		/// managed API keeps the body and sends it with the item.
		/// </summary>
		public MessageBody(BodyType type, string text) {
		}
		public static implicit operator MessageBody(string text) {
			return new MessageBody(BodyType.Text, text);
		}
	}

	public class MimeContent
	{
		internal readonly byte[] Content;
		public MimeContent(string characterSet, byte[] content) {
			this.Content = content;
		}
	}

	public class ExtendedPropertyDefinition
	{
		internal readonly int Tag;
		public ExtendedPropertyDefinition(int tag, MapiPropertyType type) {
			this.Tag = tag;
		}
	}

	public class AttachmentCollection
	{
		/// <summary>
		/// Adds nothing, so attachments are lost here, unlike the EWS managed API, which saves a
		/// file attachment with the item.
		/// </summary>
		public void AddFileAttachment(string name, byte[] content) {
		}
	}

	// Only an e-mail message is saved; the other kinds of item are named only by code that nothing runs.
	public class Item
	{
		protected readonly ExchangeService Service;
		public MessageBody Body { get; set; }
		public string Subject { get; set; }
		public AttachmentCollection Attachments { get; private set; }

		public Item(ExchangeService service) {
			this.Service = service;
			this.Attachments = new AttachmentCollection();
		}
		public virtual void Save(FolderId parentId) {
			throw new NotSupportedException("Only e-mail messages are kept in this replacement.");
		}
	}

	public class EmailMessage : Item
	{
		const int DeliveryTime = 0x0E06;
		const int MessageFlags = 0x0E07;
		const int ReadFlag = 1;
		readonly Dictionary<int, object> properties = new Dictionary<int, object>();
		public MimeContent MimeContent { get; set; }
		public string ItemClass { get; set; }

		public EmailMessage(ExchangeService service) : base(service) {
		}
		public void SetExtendedProperty(ExtendedPropertyDefinition definition, object value) {
			this.properties[definition.Tag] = value;
		}
		// Appends the MIME content: the delivery time becomes the internal date, the read flag \Seen.
		public override void Save(FolderId parentId) {
			object value;
			MailKit.MessageFlags flags = this.properties.TryGetValue(MessageFlags, out value) && ((int)value & ReadFlag) != 0 ? MailKit.MessageFlags.Seen : MailKit.MessageFlags.None;
			DateTimeOffset date = this.properties.TryGetValue(DeliveryTime, out value) ? new DateTimeOffset((DateTime)value) : DateTimeOffset.Now;
			// Only MimeContent is kept: Subject, Body and ItemClass go unused, while EWS saves
			// them as item properties.
			MimeMessage message = MimeMessage.Load(new MemoryStream(this.MimeContent.Content));
			this.Service.Folder(parentId).Append(new AppendRequest(message, flags, date));
		}
	}

	public enum FileAsMapping
	{
		SurnameCommaGivenName
	}

	public enum PhysicalAddressKey
	{
		Home,
		Business,
		Other
	}

	public enum EmailAddressKey
	{
		EmailAddress1,
		EmailAddress2,
		EmailAddress3
	}

	public enum PhoneNumberKey
	{
		AssistantPhone,
		BusinessFax,
		BusinessPhone,
		BusinessPhone2,
		Callback,
		CarPhone,
		CompanyMainPhone,
		HomeFax,
		HomePhone,
		HomePhone2,
		Isdn,
		MobilePhone,
		OtherTelephone,
		Pager,
		PrimaryPhone,
		RadioPhone,
		Telex,
		TtyTddPhone
	}

	public class PhysicalAddressEntry
	{
		public string Street { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string CountryOrRegion { get; set; }
		public string PostalCode { get; set; }
	}

	public class EmailAddress
	{
		public string Name { get; set; }
		public string Address { get; set; }
	}

	public class Contact : Item
	{
		public string DisplayName { get; set; }
		public string GivenName { get; set; }
		public string MiddleName { get; set; }
		public string Surname { get; set; }
		public string Initials { get; set; }
		public string NickName { get; set; }
		public FileAsMapping FileAsMapping { get; set; }
		public string CompanyName { get; set; }
		public string Department { get; set; }
		public string Manager { get; set; }
		public string OfficeLocation { get; set; }
		public string Profession { get; set; }
		public string JobTitle { get; set; }
		public string AssistantName { get; set; }
		public string BusinessHomePage { get; set; }
		public string SpouseName { get; set; }
		public Dictionary<PhysicalAddressKey, PhysicalAddressEntry> PhysicalAddresses { get; private set; }
		public Dictionary<EmailAddressKey, EmailAddress> EmailAddresses { get; private set; }
		public Dictionary<PhoneNumberKey, string> PhoneNumbers { get; private set; }

		public Contact(ExchangeService service) : base(service) {
			this.PhysicalAddresses = new Dictionary<PhysicalAddressKey, PhysicalAddressEntry>();
			this.EmailAddresses = new Dictionary<EmailAddressKey, EmailAddress>();
			this.PhoneNumbers = new Dictionary<PhoneNumberKey, string>();
		}
	}

	public class Appointment : Item
	{
		public DateTime Start { get; set; }
		public DateTime End { get; set; }
		public string Location { get; set; }

		public Appointment(ExchangeService service) : base(service) {
		}
	}

	public class Task : Item
	{
		public DateTime StartDate { get; set; }
		public DateTime DueDate { get; set; }

		public Task(ExchangeService service) : base(service) {
		}
	}
}
