namespace MailImport
{
	public partial class ImportDialog
	{
		protected virtual void Build()
		{
		}
	}
}
