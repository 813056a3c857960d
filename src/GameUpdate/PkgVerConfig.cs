namespace GameUpdate
{
	/// <summary>
	/// The server's answer to a package update request: the newest client version, whether to
	/// update (iUpdateFlag: 0 no update, 1 forced, 2 optional), the mirrors ('|'-separated), the
	/// full package and, in stIncPkgInfo, the incremental one. CRCs are hex strings.
	/// </summary>
	public class PkgVerConfig
	{
		public string strGameClientVersion = "";
		public int iUpdateFlag;
		public string sIPList = "";
		public string strPkgUpdateInfo = "";
		public string strUpdateURL = "";
		public string strClientPkgCRC = "";
		public int iClientPkgSize;
		public IncPkgInfo stIncPkgInfo = new IncPkgInfo();
	}
}
