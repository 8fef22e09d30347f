/*
 * Names of folders used under the application base directory.
 */
namespace Updates;

public class UpdatesPath
{
	public const string UpdateCacheCatalog = "update-cache";

	public const string BackupCatalog = "backup";
}
