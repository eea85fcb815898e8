using System.Collections;
using PWID.Interfaces;
using PWID.EventArgs;
using PWID.Enumerations;
using PWUpDownload.GUI;
using PWUtil5;

namespace PWUpDownload.BusinessObjects.NodeFunctions
{
    /// <summary>
    /// returns device infos from the device
    /// if it is reachable (online).
    /// if it's not reachable, this node will be
    /// updated by upload from GUI.
    /// </summary>
	public class Upload : UploadDownloadBase
	{
		/// <summary>
		/// True when this function connected the node, so it must disconnect it after uploading.
		/// </summary>
		bool m_NeedsConnect;

		public Upload(IQuaneVelUIKernel uikernel, IQuaneVelProject proj)
            : base(uikernel, proj)
		{
		}

		override public string Name
		{
			get { return GlobalConstants.CUPLOADFUNCTION; }
		}

		protected override QuaneVelEnumDeviceUseCase UseCase
		{
			get { return QuaneVelEnumDeviceUseCase.UPLOAD; }
		}

		protected override ArrayList ForbiddenOnlineStates
		{
			get
			{
				// A new list per call; a device that can't be connected is not uploaded and is marked as
				// error.
				ArrayList l = new ArrayList();
				l.Add(QuaneVelEnumNodeOnlineState.reason_cant_connect_fail_internal);
				return l;
			}
		}

		protected override bool InnerExecFunction(UpDownNode node, bool childs)
		{
			bool actionStarted = false;

			//Set ActionState to START
			//State of node is set to ERROR when no action is possible
			//After last node is up-/downloaded GUIManager disconnects nodes
			switch (ActionState)
			{
				case ACTIONSTATE.START:
					//Check if node is connected - if not, connect it
					if (node.OnlineState == QuaneVelEnumNodeOnlineState.offline ||
						node.OnlineState == QuaneVelEnumNodeOnlineState.parent_online)
					{
						m_NeedsConnect = true;
						actionStarted = ConnectNode(node.ID, childs);
					}
					else
					{
						m_NeedsConnect = false;
						actionStarted = UploadNode(node.ID, childs);
					}
					break;

				case ACTIONSTATE.CONNECT:
					actionStarted = UploadNode(node.ID, childs);
					break;

				case ACTIONSTATE.UPLOAD:
					if (m_NeedsConnect)
					{
						actionStarted = DisconnectNode(node);
					}
					break;
			}

			return actionStarted;
		}

		/// <summary>
		/// An upload finishes the node only when no connect was needed; otherwise the disconnect
		/// step finishes it.
		/// </summary>
		override public bool ActionFinished
		{
			get
			{
				bool ret = false;
				switch (ActionState)
				{
					case ACTIONSTATE.UPLOAD:
						ret = !m_NeedsConnect;
						break;
					case ACTIONSTATE.DISCONNECT:
						ret = true;
						break;
				}
				return ret;
			}
		}

		protected override bool FlagParam
		{
			get { return false; }
		}
	}
}
