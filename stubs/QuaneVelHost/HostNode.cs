// Stand-in for the host application (it is not rebuilt): a node of its project, kept on the Node
// element it was read from.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Xml.Linq;
using PWID.Classes;
using PWID.Enumerations;
using PWID.EventArgs;
using PWID.Interfaces;
using PWUtil5;

namespace QuaneVelHost
{
    /// <summary>
    /// A node of the stand-in host's project. Its element's attributes give the node type, id, tag,
    /// address, device name, online state (default offline), the protocols it requires and supports,
    /// its use cases, whether it is reachable, its device and project data and the add-in's
    /// persistent data; the parent is the element around it.
    /// </summary>
    public class HostNode : IQuaneVelProjectNode, IQuaneVelCatalogueObject, IQuaneVelNodePersistentData, IQuaneVelDescriptor
    {
        #region Internal Vars
        private readonly XElement mElement;
        private readonly HostNode mParent;
        private readonly List<IQuaneVelProjectNode> mChildren = new List<IQuaneVelProjectNode>();
        private QuaneVelEnumNodeOnlineState mOnlineState;
        #endregion

        #region ctor
        /// <summary>
        /// A node read from the element, below the parent.
        /// </summary>
        public HostNode(XElement element, HostNode parent)
        {
            mElement = element;
            mParent = parent;
            if (parent != null)
            {
                parent.mChildren.Add(this);
            }
            mOnlineState = (QuaneVelEnumNodeOnlineState)Enum.Parse(typeof(QuaneVelEnumNodeOnlineState), Text("state", "offline"));
        }
        #endregion

        #region Properties
        /// <summary>The node above this one, or null.</summary>
        public HostNode Parent { get { return mParent; } }

        /// <summary>Whether a connect can reach the device.</summary>
        public bool Reachable { get { return Text("reachable", "true") != "false"; } }

        /// <summary>Whether the node is connected.</summary>
        public bool IsConnected
        {
            get { return mOnlineState == QuaneVelEnumNodeOnlineState.online; }
        }

        /// <summary>The data held in the device.</summary>
        public string DeviceData
        {
            get { return Text("deviceData", ""); }
            set { mElement.SetAttributeValue("deviceData", value); }
        }

        /// <summary>The data the project holds for the device.</summary>
        public string ProjectData
        {
            get { return Text("projectData", ""); }
            set { mElement.SetAttributeValue("projectData", value); }
        }
        #endregion

        #region Methods
        private string Text(string name, string defaultText)
        {
            XAttribute attribute = mElement.Attribute(name);
            return (attribute == null) ? defaultText : attribute.Value;
        }

        private ReadOnlyCollection<QuaneVelProtocol> Protocols(string name)
        {
            List<QuaneVelProtocol> protocols = new List<QuaneVelProtocol>();
            foreach (string id in Text(name, "").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                protocols.Add(new QuaneVelProtocol(id));
            }
            return protocols.AsReadOnly();
        }

        /// <summary>
        /// Sets the online state and raises OnlineStateEvent when it changed.
        /// </summary>
        public void SetOnlineState(QuaneVelEnumNodeOnlineState state)
        {
            if (mOnlineState != state)
            {
                mOnlineState = state;
                EventHandler<QuaneVelEventBaseArgs> handler = OnlineStateEvent;
                if (handler != null)
                {
                    handler(this, new QuaneVelEventBaseArgs());
                }
            }
        }

        /// <summary>
        /// A call that completed at once with the result.
        /// </summary>
        internal static IAsyncResult Completed<T>(T result, AsyncCallback callback, object state)
        {
            AsyncResult<T> asyncResult = new AsyncResult<T>(callback, state);
            asyncResult.SetAsCompleted(result, true);
            return asyncResult;
        }
        #endregion

        #region IQuaneVelProjectNode Members
        /// <summary>Id of the node.</summary>
        public string Id { get { return Text("id", ""); } }
        /// <summary>Tag name of the node.</summary>
        public string Tagname { get { return Text("tag", Id); } }
        /// <summary>Address of the device.</summary>
        public string Address { get { return Text("address", ""); } }
        /// <summary>Name of the device type.</summary>
        public string DeviceName { get { return Text("device", ""); } }
        /// <summary>The stand-in host has no icons.</summary>
        public Icon Icon { get { return null; } }

        /// <summary>Kind of node.</summary>
        public QuaneVelEnumProjectNodeTyp NodeTyp
        {
            get { return (QuaneVelEnumProjectNodeTyp)Enum.Parse(typeof(QuaneVelEnumProjectNodeTyp), Text("type", "DeviceConfigurationNode")); }
        }

        /// <summary>Online state of the node.</summary>
        public QuaneVelEnumNodeOnlineState OnlineState { get { return mOnlineState; } }

        /// <summary>The node above this one, if any.</summary>
        public ReadOnlyCollection<IQuaneVelProjectNode> Parents
        {
            get { return Array.AsReadOnly(mParent == null ? new IQuaneVelProjectNode[0] : new IQuaneVelProjectNode[] { mParent }); }
        }

        /// <summary>The nodes below this one.</summary>
        public ReadOnlyCollection<IQuaneVelProjectNode> Children { get { return mChildren.AsReadOnly(); } }

        /// <summary>The node answers for its catalogue entry itself.</summary>
        public IQuaneVelCatalogueObject CatalogueObject { get { return this; } }

        /// <summary>Raised when the online state changed.</summary>
        public event EventHandler<QuaneVelEventBaseArgs> OnlineStateEvent;

        /// <summary>The stand-in host never renames a node, so this is never raised.</summary>
        public event EventHandler<QuaneVelEventBaseArgs> TagnameEvent
        {
            add { }
            remove { }
        }
        #endregion

        #region IQuaneVelCatalogueObject Members
        /// <summary>Protocols of the required attribute.</summary>
        public ReadOnlyCollection<QuaneVelProtocol> RequiredProtocols { get { return Protocols("required"); } }

        /// <summary>Protocols of the supported attribute.</summary>
        public ReadOnlyCollection<QuaneVelProtocol> SupportedProtocols { get { return Protocols("supported"); } }

        /// <summary>Whether the usecases attribute names the use case.</summary>
        public bool UseCaseSupported(QuaneVelEnumDeviceUseCase useCase)
        {
            return Array.IndexOf(Text("usecases", "").Split(' '), useCase.ToString()) >= 0;
        }
        #endregion

        #region IQuaneVelNodePersistentData Members
        /// <summary>Reads the persistentData attribute.</summary>
        public IAsyncResult BeginGetPersistentData(string requestId, object caller, AsyncCallback callback, object state)
        {
            return Completed(Text("persistentData", ""), callback, state);
        }

        /// <summary>Ends BeginGetPersistentData.</summary>
        public string EndGetPersistentData(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndAction<string>(asyncResult);
        }

        /// <summary>Writes the persistentData attribute.</summary>
        public IAsyncResult BeginSetPersistentData(string requestId, object caller, string data, AsyncCallback callback, object state)
        {
            mElement.SetAttributeValue("persistentData", data);
            return Completed(true, callback, state);
        }

        /// <summary>Ends BeginSetPersistentData.</summary>
        public bool EndSetPersistentData(IAsyncResult asyncResult)
        {
            return AsyncResultFactory.EndActionBool(asyncResult);
        }
        #endregion

        #region IQuaneVelDescriptor Members
        QuaneVelEnumObjectTyp IQuaneVelDescriptor.ObjectTyp { get { return default(QuaneVelEnumObjectTyp); } }

        string IQuaneVelDescriptor.Name { get { return Tagname; } }

        string IQuaneVelDescriptor.Description { get { return DeviceName; } }
        #endregion
    }
}
