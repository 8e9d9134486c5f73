/*
 * Collects a registration name and code, posts them with the machine id and session key to a
 * server, and reads the XML reply into a RegistrationInfo. It accepts the reply only when the
 * status matches and the returned activation key equals an MD5 built from the reply's own fields.
 * On success it compresses and encrypts the reply and writes it to a file inside the HardwareId
 * directory. MachineId and HardwareId must be set before submit; SessionKey gets a default if it
 * is null.
 */
using App.Strings;
using Gtk;
using System;
using System.IO;

namespace MailImport {
	public partial class RegistrationDialog : Dialog {
		/// <summary>
		/// Replaced by a new instance on each submit that passes the empty-field checks.
		/// </summary>
		RegistrationInfo info;
		string registrationName;
		string registrationCode;
		string machineId;
		string sessionKey;
		/// <summary>
		/// Used as a directory path; the license file is written inside it.
		/// </summary>
		string hardwareId;
		EventBox headerBox;
		VBox mainBox;
		HBox nameRow;
		Label nameLabel;
		Entry nameEntry;
		Label nameHintLabel;
		HBox codeRow;
		Label codeLabel;
		Entry codeEntry;
		Label codeHintLabel;
		Label statusLabel;
		Button cancelButton;
		Button submitButton;

		/// <summary>
		/// Accessors are overloaded methods: the one taking a value sets the field, and the one
		/// without parameters returns it.
		/// </summary>
		public void Info(RegistrationInfo value) {
			this.info = value;
		}
		public RegistrationInfo Info() {
			return this.info;
		}
		public void MachineId(string value) {
			this.machineId = value;
		}
		public string MachineId() {
			return this.machineId;
		}
		public void SessionKey(string value) {
			this.sessionKey = value;
		}
		public string SessionKey() {
			return this.sessionKey;
		}
		public void HardwareId(string value) {
			this.hardwareId = value;
		}
		public string HardwareId() {
			return this.hardwareId;
		}
		public RegistrationDialog(Window parent) {
			this.Build();
			// Build must run first because it creates headerBox.
			this.headerBox.ModifyBg(StateType.Normal, new Gdk.Color(255, 255, 255));
			base.Title = StringTable.GetString64();
		}
		/// <summary>
		/// Hashes the text's bytes in the system default encoding, then appends each of the 16 hash
		/// bytes using a format string from the table.
		/// </summary>
		public string ComputeMd5(string text) {
			byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.Default.GetBytes(text));
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			for (int i = 0; i < hash.Length; i++) builder.Append(hash[i].ToString(StringTable.GetString52()));
			return builder.ToString();
		}
		/// <summary>
		/// kind has no effect; every message appears as a modal warning with a Close button and is
		/// destroyed after it closes.
		/// </summary>
		public void ShowMessage(string message, int kind = 0) {
			MessageDialog dialog = new MessageDialog(this, DialogFlags.DestroyWithParent, Gtk.MessageType.Warning, ButtonsType.Close, message);
			dialog.Run();
			dialog.Destroy();
		}
		protected void OnSubmitClicked(object sender, EventArgs args) {
			// Fills in a session key from the table the first time, so the posted form never
			// carries a null value.
			if(this.SessionKey() == null) this.SessionKey(StringTable.GetString644());
			if(string.IsNullOrEmpty(this.nameEntry.Text)) {
				this.ShowMessage(StringTable.GetString645(), 1);
				return;
			} else if(string.IsNullOrEmpty(this.codeEntry.Text)) {
				this.ShowMessage(StringTable.GetString646(), 1);
				return;
			} else if(!string.IsNullOrEmpty(this.nameEntry.Text)) {
				this.registrationName = this.nameEntry.Text;
				this.registrationCode = this.codeEntry.Text;
				this.Info(new RegistrationInfo());
				string license = StringTable.GetString3();
				string url = StringTable.GetString647();
				string response = StringTable.GetString3();
				// Any network or server error is swallowed, leaving response at its initial value,
				// which then decides which branch below runs.
				try {
					using (System.Net.WebClient client = new System.Net.WebClient()) {
						System.Collections.Specialized.NameValueCollection values = new System.Collections.Specialized.NameValueCollection();
						values.Add(StringTable.GetString20(), this.MachineId());
						values.Add(StringTable.GetString648(), this.registrationCode);
						values.Add(StringTable.GetString649(), this.SessionKey());
						values.Add(StringTable.GetString650(), this.registrationName);
						System.Collections.Specialized.NameValueCollection form = values;
						response =  System.Text.Encoding.UTF8.GetString(client.UploadValues(url, form));
					}
				} catch {}
				if(!string.IsNullOrEmpty(response)) {
					try {
						// The stored license is the whole reply text: gzip-compressed with a
						// length prefix, Base64-encoded, then AES-encrypted and Base64-encoded
						// again.
						license = EncryptString(this.CompressToBase64(response));
						string expected = StringTable.GetString3();
						System.Xml.Linq.XDocument document = System.Xml.Linq.XDocument.Parse(response);
						// Each matching element overwrites every field and recomputes expected, so
						// the last element wins. A missing child element throws, and the outer
						// catch shows the generic failure message.
						if(document != null) foreach(System.Xml.Linq.XElement item in document.Root.Elements(StringTable.GetString33())) {
							this.Info().SetMachineId(item.Element(StringTable.GetString34()).Value.ToString());
							this.Info().SetUserName(item.Element(StringTable.GetString35()).Value.ToString());
							this.Info().SetEmail(item.Element(StringTable.GetString36()).Value.ToString());
							this.Info().SetCompany(item.Element(StringTable.GetString37()).Value.ToString());
							this.Info().SetProduct(item.Element(StringTable.GetString38()).Value.ToString());
							this.Info().SetEdition(item.Element(StringTable.GetString39()).Value.ToString());
							this.Info().SetExpiry(item.Element(StringTable.GetString40()).Value.ToString());
							this.Info().SetActivationKey(item.Element(StringTable.GetString41()).Value.ToString());
							// A fixed string is placed on both sides of the machine id, product,
							// edition and expiry. The result is lower-cased, hashed, and
							// upper-cased to match the form of the returned activation key.
							expected = StringTable.GetString42() + this.Info().GetMachineId() + this.Info().GetProduct() + this.Info().GetEdition() + this.Info().GetExpiry() + StringTable.GetString42();
							expected = expected.ToLower();
							expected = this.ComputeMd5(expected);
							expected = expected.ToUpper();
							this.Info().SetStatus(item.Element(StringTable.GetString43()).Value.ToString());
							this.Info().SetRawXml(license);
						}
						try {
							// Both checks must pass. If no element matched, the fields still hold
							// whatever a new RegistrationInfo starts with.
							if(this.Info().GetStatus() == StringTable.GetString44() && this.Info().GetActivationKey() == expected) {
								try {
									try {
										// Write failures are ignored, so the success message is
										// shown even if no file was saved.
										System.IO.File.WriteAllText(System.IO.Path.Combine(this.HardwareId(), StringTable.GetString32()), license);
									} catch {}
								} catch {}
								this.ShowMessage(StringTable.GetString651(), 0);
								this.OnClose();
							} else this.ShowMessage(StringTable.GetString652(), 0);
						} catch(Exception ex) { this.ShowMessage(ex.Message, 0); }
					} catch {
						this.ShowMessage(StringTable.GetString653(), 0);
					}
				} else this.ShowMessage(StringTable.GetString653(), 0);
			}
		}
		/// <summary>
		/// The output layout is a 4-byte length of the uncompressed UTF-8 data in machine byte
		/// order, then the gzip bytes. For "hello" on a little-endian machine, the prefix is 05 00
		/// 00 00.
		/// </summary>
		public string CompressToBase64(string text) {
			byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
			MemoryStream stream = new MemoryStream();
			// leaveOpen is true because disposing the gzip stream flushes its last block, and the
			// memory stream must stay readable afterwards.
			using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Compress, true)) {
				gzip.Write(data, 0, data.Length);
			}
			stream.Position = 0L;
			byte[] compressed = new byte[stream.Length];
			stream.Read(compressed, 0, compressed.Length);
			byte[] result = new byte[compressed.Length + 4];
			System.Buffer.BlockCopy(compressed, 0, result, 4, compressed.Length);
			System.Buffer.BlockCopy(System.BitConverter.GetBytes(data.Length), 0, result, 0, 4);
			return System.Convert.ToBase64String(result);
		}
		/// <summary>
		/// Reverses CompressToBase64. The prefix sets the buffer size, and the loop reads until the
		/// buffer is full or the gzip data ends.
		/// </summary>
		public string DecompressFromBase64(string text) {
			byte[] data = System.Convert.FromBase64String(text);
			using (MemoryStream stream = new MemoryStream()) {
				int length = System.BitConverter.ToInt32(data, 0);
				stream.Write(data, 4, data.Length - 4);
				byte[] buffer = new byte[length];
				stream.Position = 0L;
				using (System.IO.Compression.GZipStream gzip = new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress)) {
					int offset = 0;
					int read;
					while (offset < buffer.Length && (read = gzip.Read(buffer, offset, buffer.Length - offset)) > 0) offset += read;
				}
				return System.Text.Encoding.UTF8.GetString(buffer);
			}
		}
		/// <summary>
		/// Derives a 32-byte AES key and a 16-byte IV with PBKDF2 from a table password and a fixed
		/// salt. It encrypts the text's UTF-16 bytes and returns Base64.
		/// </summary>
		private static string EncryptString(string text) {
			string password = StringTable.GetString49();
			byte[] data = System.Text.Encoding.Unicode.GetBytes(text);
			using (System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create()) {
				System.Security.Cryptography.Rfc2898DeriveBytes derive = new System.Security.Cryptography.Rfc2898DeriveBytes(password, System.Text.Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
				aes.Key = derive.GetBytes(32);
				aes.IV = derive.GetBytes(16);
				using (System.IO.MemoryStream output = new System.IO.MemoryStream()) {
					using (System.Security.Cryptography.CryptoStream crypto = new System.Security.Cryptography.CryptoStream(output, aes.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write)) {
						crypto.Write(data, 0, data.Length);
						// Closing writes the final padded block; without it, output.ToArray would
						// miss the last bytes.
						crypto.Close();
					}
					return System.Convert.ToBase64String(output.ToArray());
				}
			}
		}
	}
}
