using System;

namespace PWUpDownload.BusinessObjects.EventArg
{
	/// <summary>
	/// Provides information concerning the node whose properties were changed.
	/// </summary>
	public class NodeRefreshEventArgs : EventArgs
	{
		/// <summary>
		/// Readonly so handlers cannot swap the node.
		/// </summary>
		public readonly UpDownNode Node;

		public NodeRefreshEventArgs(UpDownNode node)
		{
			Node = node;
		}
    }
}
