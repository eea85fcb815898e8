/*
 * Runs one project action, such as an upload, over every selected device configuration node of a
 * tree, one node at a time. Run resets state, collects the nodes top-down and calls Execute on the
 * head of the list. A subclass's InnerExecFunction starts an asynchronous project call, and its
 * callback feeds ExecutedFunctionReturned, which either repeats Execute for the next step of the
 * same node or calls ProcessNextNode. Subclasses pick their step from ActionState, so it is reset
 * to START before each node. When the list empties or an error stops the run, queued nodes are
 * disconnected one callback at a time, then Finish raises NodeFunctionFinishedEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PWID.Interfaces;
using PWID.EventArgs;
using PWID.Enumerations;
using PWUpDownload.GUI;
using PWUtil5;

namespace PWUpDownload.BusinessObjects.NodeFunctions
{
	public abstract class NodeFunction : clsPWBase
	{
		/// <summary>
		/// Set by Abort, or by a failure when the error behaviour is not CONTINUE. While it is
		/// true, Execute starts nothing and ProcessNextNode goes to the disconnect stage instead of
		/// the next node.
		/// </summary>
		protected bool mAbort;
        /// <summary>
        /// Node whose asynchronous step is in flight. It is set just before InnerExecFunction and
        /// cleared when a matching callback arrives; a callback that finds it null goes to
        /// CompleteFinishProcessIfNotAlreadyDone.
        /// </summary>
        protected UpDownNode ExecutedNode;
		/// <summary>
		/// Each Connect/Disconnect/Upload/DownloadNode call sets this before it starts. A callback
		/// acts only if the state still matches its own action, and subclasses choose their next
		/// step from it.
		/// </summary>
		ACTIONSTATE m_ActionState = ACTIONSTATE.START;
		/// <summary>
		/// Nodes to disconnect once all are done: queued devices that were neither online nor
		/// parent online, plus unselected offline parents that must be connected on
		/// the way.
		/// </summary>
		List<UpDownNode> mNodesToDisconnect = new List<UpDownNode>();
		/// <summary>
		/// Pending asynchronous handles, kept so CancelAction can cancel them; each callback clears
		/// its own.
		/// </summary>
		IAsyncResult m_ConnectResult = null;
		IAsyncResult m_DisconnectResult = null;
		IAsyncResult m_DownloadResult = null;
		IAsyncResult m_UploadResult = null;
		IQuaneVelUIKernel m_PWUIKernel = null;
		/// <summary>
		/// IDs whose message boxes PWUIKernel_ShowMessageBoxValidEvent cancels; filled only under
		/// CONTINUE error behaviour and emptied by Finish.
		/// </summary>
		List<string> m_PrivateDialogsDisabledNodes = null;

		public delegate void NodeFunctionFinishedEventHandler(NodeFunction nF);
		/// <summary>
		/// Raised by Finish with this instance; a null field means no listener is called.
		/// </summary>
		public NodeFunctionFinishedEventHandler NodeFunctionFinishedEvent;

		protected IQuaneVelProject m_PWProject;
        protected ArrayList NodeList;

        /// <summary>
        /// Resource key and default text for the per-node error message, where {0} is Name and {1}
        /// the node name, giving for example "Upload Nodefunction failed on DTM: Pump1".
        /// </summary>
        private string mErrorNameString = "NodeFunctionErrorText";
        private string mDefErrMsg = "{0} failed on DTM: {1}";
        private string mLocalizedErrMsg = "";

		public NodeFunction(IQuaneVelUIKernel uikernel, IQuaneVelProject proj)
		{
			m_PWProject = proj;
			m_PWUIKernel = uikernel;

			// The subscription lasts until Dispose removes it; until then the kernel's event keeps
			// this instance referenced.
			m_PWUIKernel.ShowMessageBoxValidEvent += new EventHandler<QuaneVelEventShowMessageBoxValidArgs>(PWUIKernel_ShowMessageBoxValidEvent);
			m_PrivateDialogsDisabledNodes = new List<string>();
            mLocalizedErrMsg = GlobalVariables.MainLanguage.GetString("NodeFunction", mErrorNameString, mDefErrMsg);
		}

		#region IDisposable Members

		protected override bool Dispose(bool disposing)
		{
			// Only a disposing call detaches the handler and clears the list. Removing with a new
			// delegate instance works because delegates compare equal by target and method. The
			// references below are dropped in either case.
			if (disposing)
			{
				//ensure detaching events
				if (m_PWUIKernel != null)
				{
					//deregister at PWUIKernel event
					m_PWUIKernel.ShowMessageBoxValidEvent -= new EventHandler<
						QuaneVelEventShowMessageBoxValidArgs>(PWUIKernel_ShowMessageBoxValidEvent);
				}

				if (m_PrivateDialogsDisabledNodes != null)
				{
					m_PrivateDialogsDisabledNodes.Clear();
				}
			}
			m_PWUIKernel = null;
			m_PWProject = null;
			m_PrivateDialogsDisabledNodes = null;
			return base.Dispose(disposing);
		}

		#endregion

		/// <summary>
		/// Supplies {0} of the error message; Upload overrides it with its function constant.
		/// </summary>
		virtual public string Name
		{
			get { return "NodeFunctions Baseclass"; }
		}

		public ACTIONSTATE ActionState
		{
			get { return m_ActionState; }
		}

		protected abstract QuaneVelEnumDeviceUseCase UseCase
		{
			get;
		}

		/// <summary>
		/// PreExecution refuses any node whose OnlineState equals one of these states, so that node
		/// ends as ERROR.
		/// </summary>
		protected abstract ArrayList ForbiddenOnlineStates
		{
			get;
		}

		public bool DisconnectNode(UpDownNode node)
		{
			m_ActionState = ACTIONSTATE.DISCONNECT;
            LogStateOfNodeFunction();

            // Disconnects the highest implicitly connected device on the path instead, if there is
            // one. The callback state stays node.ID so ExecutedFunctionReturned still matches the
            // executing node.
            string tID = node.ID;
            UpDownNode pn = this.GetImplicitlyConnectedParent(node);
            if (pn != null)
            {
                tID = pn.ID;
            }

            PWDebug.ShowData(null, 0, string.Format("UpDownloadManager: Start DISCONNECTING node id={0}", tID));
            // Returns true only if the project returned a handle; a false result makes Execute
            // treat the node as failed.
            return ((m_DisconnectResult = m_PWProject.BeginDisconnectNode(
                clsGuid.GetGuid(false),
                tID,
                false,
                new AsyncCallback(ProjectNode_DisconnectCallback),
                node.ID)) != null);
        }

        /// <summary>
        /// Recurses to the root first, so the topmost flagged device wins. With root A and child B
        /// both flagged, a call for B's child returns A and clears only A's flag. Returns null when
        /// no device on the path, the node included, is flagged.
        /// </summary>
        private UpDownNode GetImplicitlyConnectedParent(UpDownNode node)
        {
            UpDownNode pn = null;

            if (node != null && node.Parent != null)
            {
                pn = this.GetImplicitlyConnectedParent(node.Parent);
            }

            if (pn == null && node != null && node.Type == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode && node.IsImplicitlyConnected)
            {
                pn = node;
                pn.IsImplicitlyConnected = false;
            }

            return pn;
        }

		/// <summary>
		/// Upload forwards the FlagParam value it receives from Execute as childs.
		/// </summary>
		public bool ConnectNode(string id, bool childs)
		{
			m_ActionState = ACTIONSTATE.CONNECT;
            LogStateOfNodeFunction();

            PWDebug.ShowData(null, 0, string.Format("UpDownloadManager: Start CONNECTING node id={0}", id));
            return ((m_ConnectResult = m_PWProject.BeginConnectNode(
                    clsGuid.GetGuid(false),
				    id,
				    childs,
				    false,
				    new AsyncCallback(ProjectNode_ConnectCallback),
				    id)) != null);
		}

		public bool DownloadNode(string id, bool childs)
		{
			m_ActionState = ACTIONSTATE.DOWNLOAD;
            LogStateOfNodeFunction();

            PWDebug.ShowData(null, 0, string.Format("UpDownloadManager: Start DOWNLOADING node id={0}", id));
            return ((m_DownloadResult = m_PWProject.BeginDownloadNode(
                clsGuid.GetGuid(false),
				id,
				childs,
				false,
				new AsyncCallback(ProjectNode_DownloadCallback),
				id)) != null);
		}

		public bool UploadNode(string id, bool childs)
		{
			m_ActionState = ACTIONSTATE.UPLOAD;
            LogStateOfNodeFunction();

            PWDebug.ShowData(null, 0, string.Format("UpDownloadManager: Start UPLOADING node id={0}", id));
            return ((m_UploadResult = m_PWProject.BeginUploadNode(
                clsGuid.GetGuid(false),
				id,
				childs,
				false,
				new AsyncCallback(ProjectNode_UploadCallback),
				id)) != null);
		}

		/// <summary>
		/// Asked only after a successful callback. True finishes the node; false makes Execute run
		/// again on it. The default suits a single-step function, while Upload returns false after
		/// connecting so it can upload and then disconnect.
		/// </summary>
		virtual public bool ActionFinished
		{
			get { return true; }
		}

		/// <summary>
		/// When no selected device node is found, nothing starts and NodeFunctionFinishedEvent is
		/// not raised.
		/// </summary>
		virtual public void Run(Traversable rootnode)
		{
            ResetClassVariables();
			TraverseTree(rootnode);

            if (this.NodeList.Count > 0)
            {
                UpDownNode currentNode = this.NodeList[0] as UpDownNode;
                m_ActionState = ACTIONSTATE.START;
                LogStateOfNodeFunction();
                this.Execute(currentNode);
            }
		}

        /// <summary>
        /// Must run before TraverseTree, which appends to NodeList and to both tracking lists.
        /// </summary>
        public void ResetClassVariables()
        {
            this.mAbort = false;
            this.NodeList = new ArrayList();
            this.m_PrivateDialogsDisabledNodes.Clear();
            this.mNodesToDisconnect.Clear();
        }

		/// <summary>
		/// Traverses tree from 'top-down'.
		/// </summary>
		protected void TraverseTree(Traversable t)
		{
			// Nodes are added in pre-order, so parents come before children in NodeList.
			// InitialOnlineState keeps the state from before any action changes it.
			UpDownNode n = t as UpDownNode;
            if (n != null && n.Type == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode && n.Selected)
            {
                n.InitialOnlineState = n.OnlineState;
                // Under CONTINUE, message boxes from the node or any of its ancestors are
                // cancelled until Finish.
                if (GlobalVariables.ErrorBehaviour == ErrorBehaviourEnum.CONTINUE)
                {
                    this.DisablePrivateDialogs(n);
                }

                this.CollectNodesToDisconnect(n);
                NodeList.Add(n);
            }

            if (t.Childs != null)
            {
                // Recursion also descends below unselected and non-device nodes, so a selected
                // device under an unselected one is still found.
                foreach (UpDownNode n0 in t.Childs)
                {
                    TraverseTree(n0);
                }
            }
        }

        protected virtual void CollectNodesToDisconnect(UpDownNode n)
        {
            // Ancestors are handled first, so an offline unselected parent is queued ahead of the
            // node and disconnected before it.
            this.HandleImplicitlyConnectedParent(n.Parent);

            // A node online or parent online before the run is left so afterwards.
            if (n.OnlineState != QuaneVelEnumNodeOnlineState.online &&
                n.OnlineState != QuaneVelEnumNodeOnlineState.parent_online &&
                this.mNodesToDisconnect.Contains(n) == false)
            {
                this.mNodesToDisconnect.Add(n);
            }
        }

        private void DisablePrivateDialogs(UpDownNode node)
        {
            if (node != null)
            {
                // Keeps the list free of duplicates while walking up to the root.
                if (!this.m_PrivateDialogsDisabledNodes.Contains(node.ID))
                {
                    this.m_PrivateDialogsDisabledNodes.Add(node.ID);
                }

                if (node.Parent != null)
                {
                    this.DisablePrivateDialogs(node.Parent);
                }
            }
        }

        /// <summary>
        /// Recurses to the root first, then marks each unselected offline device on the path
        /// as implicitly connected and queues it for disconnecting.
        /// </summary>
        protected virtual void HandleImplicitlyConnectedParent(UpDownNode node)
        {
            if (node != null && node.Parent != null)
            {
                HandleImplicitlyConnectedParent(node.Parent);
            }

            if (this.IsImplicitConnectRequired(node) == true)
            {
                // This flag later makes DisconnectNode target this device rather than its
                // descendant.
                node.IsImplicitlyConnected = true;
                if (this.mNodesToDisconnect.Contains(node) == false)
                {
                    this.mNodesToDisconnect.Add(node);
                }
            }
        }

        private bool IsImplicitConnectRequired(UpDownNode node)
        {
            return
                //node is not null
                node != null &&

                //node is a device
                node.Type == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode &&
                    
                //node is currently not selected
                !node.Selected &&

                //node is not connected
                node.OnlineState == QuaneVelEnumNodeOnlineState.offline;
        }

        /// <summary>
        /// An unsupported use case counts as success and gives the node its not-supported state. A
        /// start refused by PreExecution or InnerExecFunction is handled at once as a failure. Once
        /// a step has started, the node advances only from its callback.
        /// </summary>
        protected virtual void Execute(UpDownNode node)
		{
			if (!mAbort)
			{
				if (node.UseCaseSupported(this.UseCase)) //node is uploadable
				{
					bool actionStarted = false;
					if (PreExecution(node))
					{
                        ExecutedNode = node;
						actionStarted = InnerExecFunction(node, FlagParam);
					}
					// Runs whether or not the action started.
					PostExecution(node);
					if (!actionStarted)
					{
						PWDebug.ShowData(null, 2, string.Format("UpDownloadManager: ...failed to start action for node id={0}.", node.ID));
                        this.ProcessNextNode(node, actionStarted);
                    }
                }
				else
				{
                    this.ProcessNextNode(node, true);
                }
			}
		}

		protected abstract bool InnerExecFunction(UpDownNode node, bool flag);

		protected abstract bool FlagParam
		{
			get;
		}

		/// <summary>
		/// sets node state to 'not supported'
		/// permits upload or download functions
		/// to set the history state to a special value.
		/// </summary>
		protected virtual void SetNotSupportedWhenUpOrDownloadIsExecuted(UpDownNode node)
		{

		}

		/// <summary> 
		/// Callback method. Executed when node function completed.
		/// </summary>
		/// <param name="id">node or device id</param>
		private void ExecutedFunctionReturned(string id, bool success)
		{
            /////////
            //
            // filter conditions 
            //
            // execution can proceed only if: 
            //
            UpDownNode node = this.ExecutedNode;

            //node exists and exec is ongoing
            if (node != null && node.NodeState != NodeState.ABORT_STARTED && node.NodeState != NodeState.ABORTED)
            {
                // A callback advances the node if its id matches, or if it failed and
                // IsParentOfNode(id) is true for the executing node. Any other callback is ignored
                // and the node stays in flight.
                bool processThrough = node.ID.Equals(id) || (success == false && node.IsParentOfNode(id) == true);

                if (processThrough)
                {
                    // Cleared first; Execute sets it again if another step of the same node
                    // starts.
                    this.ExecutedNode = null;

                    //process further (check actionfinished)
                    if (success)
                    {
                        // A failure always finishes the node; only success asks ActionFinished.
                        // Upload of an offline node passes CONNECT (false), UPLOAD (false because
                        // it connected) and DISCONNECT (true).
                        processThrough = ActionFinished;
                    }

                    //finished.
                    if (processThrough)
                    {
                        //process next node
                        ProcessNextNode(node, success);
                    }

                    //do more actions (up/down)
                    else
                    {
                        //execution of notes has not finished, repeat execution on node 
                        Execute(node);
                    }
                }
            }

            //no node executing or execution is being aborted - complete the finish process.
            else
            {
                this.CompleteFinishProcessIfNotAlreadyDone(success);
            }
        }

        private bool IsErrorOccurredOnParent(string id, bool success)
        {
            return (success == false && this.ExecutedNode.IsParentOfNode(id) == true);
        }

        protected virtual void CompleteFinishProcessIfNotAlreadyDone(bool success)
        {
        }

        protected virtual void PostExecution(UpDownNode node)
		{
		}

		private bool PreExecution(UpDownNode n)
		{
			// The use case is checked again here. A forbidden online state fails the node without
			// marking it ACTIVE.
			if (n.UseCaseSupported(this.UseCase) && !NodeStateForbiddenCheck(n))
			{
				n.NodeState = NodeState.ACTIVE;
				return true;
			}
			return false;
		}

		protected bool NodeStateForbiddenCheck(UpDownNode n)
		{
			foreach (QuaneVelEnumNodeOnlineState forbiddenState in ForbiddenOnlineStates)
			{
				if (n.OnlineState == forbiddenState)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Removes current node from node list and starts next process
		/// </summary>
		/// <param name="n">current node</param>
		/// <param name="success">indicates whether process on node was successful</param>
		protected void ProcessNextNode(UpDownNode n, bool success)
		{
			if (NodeList.Contains(n))
			{
				NodeList.Remove(n);
			}

			if (!success) //node wasn't uploaded
			{
                // A failed node is logged to the error handler. Only CONTINUE lets the run move
                // on; otherwise the remaining nodes are skipped and the disconnect stage starts.
                n.NodeState = NodeState.ERROR;

                AddToPWErrorLog(n, string.Format(this.mLocalizedErrMsg, this.Name, n.Name)); 

                if (!this.DoContinueOnError(n))
                {
                    this.mAbort = true;
                    this.DisconnectImplicitlyConnectedNodesAndFinish();
                    return;
                }
            }
            else  //finished upload successfully on node
            {
                this.SetNodeStateToSuccessOrToNotSupported(n);
			}

			if (!mAbort && NodeList.Count > 0) //are there any nodes left?
			{
				UpDownNode currentNode = NodeList[0] as UpDownNode;
                // Back to START so the subclass begins the new node from its first step.
                m_ActionState = ACTIONSTATE.START;
                LogStateOfNodeFunction();
                Execute(currentNode);
            } //there aren't any nodes left -> disconnect
            else
			{
                this.DisconnectImplicitlyConnectedNodesAndFinish();
            }
		}

        protected void SetNodeStateToSuccessOrToNotSupported(UpDownNode n)
        {
            // Supported nodes end as SUCCESS. Others get whatever the hook sets: NOT_SUPPORTED in
            // UploadDownloadBase, and no change from the base hook.
            if (n.UseCaseSupported(this.UseCase))
            {
                n.NodeState = NodeState.SUCCESS;
                return;
            }
            this.SetNotSupportedWhenUpOrDownloadIsExecuted(n);
        }

		/// <summary>
		/// Disconnects queued nodes one at a time. Each disconnect's callback calls this method
		/// again, and Finish runs once no further disconnect starts.
		/// </summary>
		protected virtual void DisconnectImplicitlyConnectedNodesAndFinish()
		{
            m_ActionState = ACTIONSTATE.DISCONNECT_IMPLICITLY_CONNECTED_NODES;
            LogStateOfNodeFunction();
                
            bool actionStarted = this.DisconnectImplicitlyConnectedNode();
            if (!actionStarted)
            {
                PWDebug.ShowData(null, 2, "UpDownloadManager: Finished DISCONNECTING all implicitly connected nodes.");
                this.Finish();
            }
        }

        protected void LogStateOfNodeFunction()
        {
            PWDebug.ShowData(null, 2, string.Format("UpDownloadManager: New state of current function = {0}.", m_ActionState.ToString()));
        }

        protected void Finish()
        {
            this.EnablePrivateDialogs();
            this.RaiseNodeFunctionFinishedEvent();
            PWDebug.ShowData(null, 2, "UpDownloadManager: Finished all.");
        }

        protected void RaiseNodeFunctionFinishedEvent()
        {
            if (NodeFunctionFinishedEvent != null)
            {
                NodeFunctionFinishedEvent(this);
            }
        }

		/// <summary>
		/// Takes the head of the queue and disconnects it only if it is online or parent online;
		/// otherwise it recurses to the next, so an empty queue or no connected node
		/// returns false.
		/// </summary>
		private bool DisconnectImplicitlyConnectedNode()
		{
            bool actionStarted = false;

			if (mNodesToDisconnect != null && mNodesToDisconnect.Count > 0)
			{
				// The head is removed before the check, so each queued node is tried once. A node
				// already disconnected by DisconnectNode is skipped because it is no longer
				// online.
				UpDownNode node = mNodesToDisconnect[0];
				mNodesToDisconnect.Remove(node);
                
				if (node.OnlineState == QuaneVelEnumNodeOnlineState.online ||
					node.OnlineState == QuaneVelEnumNodeOnlineState.parent_online)
				{
                    PWDebug.ShowData(null, 2, string.Format("UpDownloadManager: Start DISCONNECTING implicitly connected node id={0}.", node.ID));
					actionStarted = (m_PWProject.BeginDisconnectNode(
                        clsGuid.GetGuid(false),
                        node.ID,
                        false,
                        new AsyncCallback(ProjectNode_DisconnectImplicitConnectedNodeCallback),
                        node.ID) != null);
				}

				if (!actionStarted)
				{
                    PWDebug.ShowData(null, 2, string.Format("UpDownloadManager: Not started(not neccessary) DISCONNECTING implicitly connected node id={0}.", node.ID));
                    actionStarted = this.DisconnectImplicitlyConnectedNode();
				}
			}

            return actionStarted;
        }

        private void EnablePrivateDialogs()
        {
            // After this, message boxes from the listed nodes are no longer cancelled.
            this.m_PrivateDialogsDisabledNodes.Clear();
        }

        public virtual void Abort()
		{
			// Only sets the flag. An action in flight continues and its callback still arrives,
			// but Execute then starts nothing and ProcessNextNode goes to the disconnect stage.
			mAbort = true;
		}

        private bool DoContinueOnError(UpDownNode n)
        {
            bool doContinue = true;
            // Every value other than CONTINUE, including ABORT, stops the run.
            switch (GlobalVariables.ErrorBehaviour)
            {
                case ErrorBehaviourEnum.CONTINUE:
                    break;

                default: //Abort
                    doContinue = false;

                    break;
            }

            return doContinue;
        }

        private void AddToPWErrorLog(IQuaneVelDescriptor pwDesc, string description)
        {
            // No callback and no state are passed, so the outcome of adding the entry is not
            // observed.
            GlobalVariables.PWErrorHandler.BeginAdd(
                    clsGuid.GetGuid(false),
                    pwDesc, //descriptor
                    description,
                    null, //callback method
                    null); //state object
        }

        private void LogFunctionCallbackResult(string action, string id, bool success)
        {
            PWDebug.ShowData(0, string.Format("UpDownloadManager: Finished {0} node id={1} with success={2}.", action, id, success));
        }

        #region project node executions callback handling

        private void ProjectNode_ConnectCallback(IAsyncResult ar)
        {
            // Ignores the callback unless the state is still CONNECT. Any exception from
            // EndConnectNode is swallowed and reported as a failure.
            if (this.m_ActionState == ACTIONSTATE.CONNECT)
            {
                string id = ar.AsyncState as string;
                bool success = false;
                this.m_ConnectResult = null;
                try
                {
                    success = this.m_PWProject.EndConnectNode(ar);
                }
                catch
                {
                }

                this.LogFunctionCallbackResult("CONNECTING", id, success);
                this.ExecutedFunctionReturned(id, success);
            }
        }

        private void ProjectNode_DisconnectImplicitConnectedNodeCallback(IAsyncResult ar)
        {
            // Does not check ActionState or the result; it only starts the next queued disconnect
            // or finishes.
            this.DisconnectImplicitlyConnectedNodesAndFinish();
        }

        private void ProjectNode_DisconnectCallback(IAsyncResult ar)
        {
            // Follows the same pattern as the connect callback, acting only in DISCONNECT.
            if (this.m_ActionState == ACTIONSTATE.DISCONNECT)
            {
                string id = ar.AsyncState as string;
                bool success = false;
                this.m_DisconnectResult = null;
                try
                {
                    success = this.m_PWProject.EndDisconnectNode(ar);
                }
                catch
                {
                }

                this.LogFunctionCallbackResult("DISCONNECTING", id, success);
                this.ExecutedFunctionReturned(id, success);
            }
        }

        private void ProjectNode_UploadCallback(IAsyncResult ar)
		{
            if (this.m_ActionState == ACTIONSTATE.UPLOAD)
            {
                string id = ar.AsyncState as string;
                bool success = false;
                m_UploadResult = null;
                try
                {
                    success = m_PWProject.EndUploadNode(ar);
                }
                catch
                {
                }

                this.LogFunctionCallbackResult("UPLOADING", id, success);
                this.ExecutedFunctionReturned(id, success);
            }
        }
		
		private void ProjectNode_DownloadCallback(IAsyncResult ar)
		{
            if (m_ActionState == ACTIONSTATE.DOWNLOAD)
            {
                string id = ar.AsyncState as string;
                bool success = false;
                m_DownloadResult = null;

                try
                {
                    success = m_PWProject.EndDownloadNode(ar);
                }
                catch
                {
                }

                this.LogFunctionCallbackResult("DOWNLOADING", id, success);
                this.ExecutedFunctionReturned(id, success);
            }
        }
        #endregion

        /// <summary>
        /// All executed AsyncronCalls will be cancelled
        /// and the callback will throw a Exception
        /// </summary>
        protected bool CancelAction()
        {
            // Cancels pending calls in the order connect, disconnect, upload, download and stops
            // at the first cancel that fails. Each successful cancel clears its handle; with
            // nothing pending the result is true.
            bool success = true;
            IAsyncResult iResult = null;

            //Nodes were connected 
            if (success)
            {
                iResult = m_ConnectResult;
                if (iResult != null)
                {
                    success = m_PWProject.CancelConnect(iResult);
                    if (success) m_ConnectResult = null;
                }
            }

            //Nodes were disconnected
            if (success)
            {
                iResult = m_DisconnectResult;
                if (iResult != null)
                {
                    success = m_PWProject.CancelDisconnect(iResult);
                    if (success) m_DisconnectResult = null;
                }
            }

            //all nodes were uploaded
            if (success)
            {
                iResult = m_UploadResult;
                if (iResult != null)
                {
                    success = m_PWProject.CancelUpload(iResult);
                    if (success) m_UploadResult = null;
                }
            }

            //all nodes were downloaded
			if (success)
			{
                iResult = m_DownloadResult;
                if (iResult != null)
                {
                    success = m_PWProject.CancelDownload(iResult);
                    if (success)
                        m_DownloadResult = null;
                }
            }

            return success;
        }

		private void PWUIKernel_ShowMessageBoxValidEvent(object sender, QuaneVelEventShowMessageBoxValidArgs e)
		{
			// Sets Cancel only for sources whose Id is listed; all other events pass unchanged.
			if (e.Source != null && m_PrivateDialogsDisabledNodes.Contains(e.Source.Id))
			{
				e.Cancel = true;
			}
		}
    }
}
