namespace MailImport
{
	public partial class RegistrationDialog
	{
		protected virtual void Build()
		{
		}
	}
}
