// Stand-in for the host application (it is not rebuilt): the project read from an XML file of nested
// Node elements, and what the host does with its devices. Each call completes after the project's
// delay on another thread.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Xml.Linq;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUtil5;

namespace QuaneVelHost
{
    /// <summary>
    /// The stand-in host's project.
    /// </summary>
    public class HostProject : IQuaneVelProject
    {
        #region Internal Vars
        private readonly string mPath;
        private readonly XDocument mDocument;
        private readonly HostKernel mKernel;
        private readonly int mDelay;
        private readonly List<IQuaneVelProjectNode> mNodes = new List<IQuaneVelProjectNode>();
        #endregion

        #region ctor
        /// <summary>
        /// Reads the project file; its root's delay attribute gives each call's time in milliseconds.
        /// </summary>
        public HostProject(string path, HostKernel kernel)
        {
            mPath = path;
            mKernel = kernel;
            mDocument = XDocument.Load(path);
            mDelay = (int?)mDocument.Root.Attribute("delay") ?? 0;
            AddNodes(mDocument.Root, null);
        }
        #endregion

        #region Methods
        private void AddNodes(XElement element, HostNode parent)
        {
            foreach (XElement child in element.Elements("Node"))
            {
                HostNode node = new HostNode(child, parent);
                mNodes.Add(node);
                AddNodes(child, node);
            }
        }

        /// <summary>
        /// The node with the id, or null.
        /// </summary>
        public HostNode Find(string id)
        {
            return (HostNode)mNodes.Find(delegate(IQuaneVelProjectNode n) { return n.Id == id; });
        }

        /// <summary>
        /// Writes the project back to its file.
        /// </summary>
        public void Save()
        {
            mDocument.Save(mPath);
        }

        private IAsyncResult Start(Func<HostNode, bool> work, string nodeId, AsyncCallback callback, object state)
        {
            return new HostCall(delegate { return work(Find(nodeId)); }, mDelay, callback, state);
        }

        private bool Fail(HostNode node, string text)
        {
            mKernel.ShowMessageBox(node, node.Tagname + ": " + text);
            return false;
        }

        /// <summary>
        /// Connects the devices above the node that are not online, then the node; one that can't
        /// be reached fails and stays as it was. The offline devices right below a connected one
        /// become parent online.
        /// </summary>
        private bool Connect(HostNode node)
        {
            List<HostNode> path = new List<HostNode>();
            for (HostNode n = node.Parent; n != null; n = n.Parent)
            {
                if (n.NodeTyp == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode && n.OnlineState != QuaneVelEnumNodeOnlineState.online)
                {
                    path.Insert(0, n);
                }
            }
            path.Add(node);
            foreach (HostNode n in path)
            {
                if (!n.Reachable)
                {
                    return Fail(n, "the device can't be reached.");
                }
                n.SetOnlineState(QuaneVelEnumNodeOnlineState.online);
                SetParentOnline(n);
            }
            return true;
        }

        /// <summary>
        /// Marks the offline devices right below the node, through folders, as parent online.
        /// </summary>
        private static void SetParentOnline(HostNode node)
        {
            foreach (HostNode child in node.Children)
            {
                if (child.NodeTyp != QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode)
                {
                    SetParentOnline(child);
                }
                else if (child.OnlineState == QuaneVelEnumNodeOnlineState.offline)
                {
                    child.SetOnlineState(QuaneVelEnumNodeOnlineState.parent_online);
                }
            }
        }

        /// <summary>
        /// Takes the node and everything below it offline; the node stays parent online when the
        /// device above it is online.
        /// </summary>
        private bool Disconnect(HostNode node)
        {
            HostNode parent = node.Parent;
            while (parent != null && parent.NodeTyp != QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode)
            {
                parent = parent.Parent;
            }
            bool parentOnline = parent != null && parent.OnlineState == QuaneVelEnumNodeOnlineState.online;
            node.SetOnlineState(parentOnline ? QuaneVelEnumNodeOnlineState.parent_online : QuaneVelEnumNodeOnlineState.offline);
            foreach (HostNode child in node.Children)
            {
                Disconnect(child);
            }
            return true;
        }

        private bool Upload(HostNode node)
        {
            if (!node.IsConnected)
            {
                return Fail(node, "upload failed, the device is not connected.");
            }
            node.ProjectData = node.DeviceData;
            return true;
        }

        private bool Download(HostNode node)
        {
            if (!node.IsConnected)
            {
                return Fail(node, "download failed, the device is not connected.");
            }
            node.DeviceData = node.ProjectData;
            return true;
        }
        #endregion

        #region IQuaneVelProject Members
        /// <summary>
        /// Every node of the project.
        /// </summary>
        public ReadOnlyCollection<IQuaneVelProjectNode> Collection { get { return mNodes.AsReadOnly(); } }

        /// <summary>Connects a node, and the offline devices above it first.</summary>
        public IAsyncResult BeginConnectNode(string requestId, string nodeId, bool childs, bool interactive, AsyncCallback callback, object state)
        {
            return Start(Connect, nodeId, callback, state);
        }

        /// <summary>Ends BeginConnectNode.</summary>
        public bool EndConnectNode(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }

        /// <summary>Takes a node and everything below it offline.</summary>
        public IAsyncResult BeginDisconnectNode(string requestId, string nodeId, bool interactive, AsyncCallback callback, object state)
        {
            return Start(Disconnect, nodeId, callback, state);
        }

        /// <summary>Ends BeginDisconnectNode.</summary>
        public bool EndDisconnectNode(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }

        /// <summary>Copies a connected device's device data into its project data.</summary>
        public IAsyncResult BeginUploadNode(string requestId, string nodeId, bool childs, bool interactive, AsyncCallback callback, object state)
        {
            return Start(Upload, nodeId, callback, state);
        }

        /// <summary>Ends BeginUploadNode.</summary>
        public bool EndUploadNode(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }

        /// <summary>Copies a connected device's project data into its device data.</summary>
        public IAsyncResult BeginDownloadNode(string requestId, string nodeId, bool childs, bool interactive, AsyncCallback callback, object state)
        {
            return Start(Download, nodeId, callback, state);
        }

        /// <summary>Ends BeginDownloadNode.</summary>
        public bool EndDownloadNode(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }

        /// <summary>Cancels a pending connect.</summary>
        public bool CancelConnect(IAsyncResult asyncResult)
        {
            return ((HostCall)asyncResult).Cancel();
        }

        /// <summary>Cancels a pending disconnect.</summary>
        public bool CancelDisconnect(IAsyncResult asyncResult)
        {
            return ((HostCall)asyncResult).Cancel();
        }

        /// <summary>Cancels a pending upload.</summary>
        public bool CancelUpload(IAsyncResult asyncResult)
        {
            return ((HostCall)asyncResult).Cancel();
        }

        /// <summary>Cancels a pending download.</summary>
        public bool CancelDownload(IAsyncResult asyncResult)
        {
            return ((HostCall)asyncResult).Cancel();
        }
        #endregion
    }

    /// <summary>
    /// A call of the stand-in host: its work runs after the delay on a pool thread, unless it is
    /// cancelled first; a cancelled call completes at once and its End throws.
    /// </summary>
    internal sealed class HostCall : AsyncResult<bool>
    {
        #region Internal Vars
        private int mTaken;
        #endregion

        #region ctor
        public HostCall(Func<bool> work, int delay, AsyncCallback callback, object state)
            : base(callback, state)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                Thread.Sleep(delay);
                if (Interlocked.Exchange(ref mTaken, 1) == 0)
                {
                    bool result;
                    try
                    {
                        result = work();
                    }
                    catch (Exception ex)
                    {
                        SetAsCompleted(ex, false);
                        return;
                    }
                    SetAsCompleted(result, false);
                }
            });
        }
        #endregion

        #region Methods
        /// <summary>
        /// Cancels the call; false when it was no longer pending.
        /// </summary>
        public bool Cancel()
        {
            if (Interlocked.Exchange(ref mTaken, 1) != 0)
            {
                return false;
            }
            SetAsCompleted(new OperationCanceledException("The call was cancelled."), false);
            return true;
        }
        #endregion
    }
}
