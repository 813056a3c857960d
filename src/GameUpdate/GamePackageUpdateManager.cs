namespace GameUpdate
{
	/// <summary>
	/// The game's package update manager; creating it makes it PackageUpdateManager.Instance.
	/// </summary>
	public class GamePackageUpdateManager : PackageUpdateManager
	{
		public GamePackageUpdateManager()
		{
			_instance = this;
		}
	}
}
