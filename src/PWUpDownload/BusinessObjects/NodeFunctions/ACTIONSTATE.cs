namespace PWUpDownload.BusinessObjects.NodeFunctions
{
	/// <summary>
	/// Summary description for NodeFunctions.
	/// </summary>
	public enum ACTIONSTATE
	{
		START = 0,
		CONNECT = 1,
		UPLOAD = 2,
		DOWNLOAD = 3,
		DISCONNECT = 4,
        DISCONNECT_IMPLICITLY_CONNECTED_NODES = 5
	}
}
