namespace MailImport
{
	public partial class MigrationDialog
	{
		protected virtual void Build()
		{
		}
	}
}
