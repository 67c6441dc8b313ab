/*
 * A single bool check of whether online backup and restore is enabled.
 */
namespace VALNEVIK.Huxley.UI.Controllers.OnlineBackupRestore
{
	public interface IOnlineBackupRestoreEnabled
	{
		bool IsOnlineBackupRestoreEnabled();
	}
}
