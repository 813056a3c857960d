namespace GameUpdate
{
	/// <summary>
	/// The incremental package: a patch from the installed package (strLastPkgCRC) to the new one.
	/// An empty strIncPkgURL means there is none.
	/// </summary>
	public class IncPkgInfo
	{
		public string strIncPkgURL = "";
		public string strIncPkgCRC = "";
		public int iIncPkgSize;
		public string strLastPkgCRC = "";
	}
}
