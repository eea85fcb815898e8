// Replacement for the host library PWID (it can't be had): the interfaces between the host and
// the add-in, with only the members either side calls.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using PWID.Classes;
using PWID.Enumerations;
using PWID.EventArgs;

namespace PWID.Interfaces
{
    /// <summary>
    /// Identity of an object the host knows.
    /// </summary>
    public interface IQuaneVelDescriptor
    {
        /// <summary>Id of the object.</summary>
        string Id { get; }
        /// <summary>Kind of the object.</summary>
        QuaneVelEnumObjectTyp ObjectTyp { get; }
        /// <summary>Name of the object.</summary>
        string Name { get; }
        /// <summary>Description of the object.</summary>
        string Description { get; }
    }

    /// <summary>
    /// The calls the host makes on an add-in.
    /// </summary>
    public interface IQuaneVelAddinKernel
    {
        /// <summary>Hands the add-in the host's kernel.</summary>
        IAsyncResult BeginInitialise(IQuaneVelUIKernel kernel, AsyncCallback callback, object state);
        /// <summary>Ends BeginInitialise.</summary>
        bool EndInitialise(IAsyncResult asyncResult);
        /// <summary>Sets the language by its LCID.</summary>
        IAsyncResult BeginSetLanguage(int languageid, AsyncCallback callback, object state);
        /// <summary>Ends BeginSetLanguage.</summary>
        bool EndSetLanguage(IAsyncResult asyncResult);
        /// <summary>Asks for the entries of a menu, for a node or none.</summary>
        IAsyncResult BeginGetMenu(QuaneVelEnumMenuTyp typ, IQuaneVelProjectNode node, AsyncCallback callback, object state);
        /// <summary>Ends BeginGetMenu; null when the add-in offers no entry.</summary>
        ReadOnlyCollection<QuaneVelMenuItem> EndGetMenu(IAsyncResult asyncResult);
        /// <summary>Starts the window of a menu entry.</summary>
        IAsyncResult BeginStartApplication(QuaneVelEnumUserinterfaceType typ, string typinfo, AsyncCallback callback, object state);
        /// <summary>Ends BeginStartApplication.</summary>
        string EndStartApplication(IAsyncResult asyncResult);
        /// <summary>Ends a started window.</summary>
        IAsyncResult BeginTerminateApplication(string refid, AsyncCallback callback, object state);
        /// <summary>Ends BeginTerminateApplication.</summary>
        bool EndTerminateApplication(IAsyncResult asyncResult);
        /// <summary>Unloads the add-in.</summary>
        IAsyncResult BeginUnload(AsyncCallback callback, object state);
        /// <summary>Ends BeginUnload.</summary>
        bool EndUnload(IAsyncResult asyncResult);
    }

    /// <summary>
    /// Information an add-in gives about its windows.
    /// </summary>
    public interface IQuaneVelControlInformation
    {
        /// <summary>Asks for information on a window type.</summary>
        IAsyncResult BeginGetUserInterfaceInfo(QuaneVelEnumUserinterfaceType typ, string typinfo, AsyncCallback callback, object state);
        /// <summary>Ends BeginGetUserInterfaceInfo.</summary>
        QuaneVelUserInterfaceInformation EndGetUserInterfaceInfo(IAsyncResult asyncResult);
    }

    /// <summary>
    /// The host's user interface kernel.
    /// </summary>
    public interface IQuaneVelUIKernel
    {
        /// <summary>The host's kernel.</summary>
        IQuaneVelKernel QuaneVelKernel { get; }
        /// <summary>Facts about the installation.</summary>
        IQuaneVelSystemInformation SystemInformation { get; }
        /// <summary>Runs calls on the host's GUI thread.</summary>
        ISynchronizeInvoke GUIThreadInvoker { get; }
        /// <summary>Asks the host to show a window.</summary>
        IAsyncResult BeginShowModalWindow(string id, IQuaneVelDescriptor owner, QuaneVelEnumUserinterfaceType typ, string typinfo,
                                          EventHandler<QuaneVelEventWindowArgs> windowEvent, AsyncCallback callback, object state);
        /// <summary>Raised before the host shows a message box.</summary>
        event EventHandler<QuaneVelEventShowMessageBoxValidArgs> ShowMessageBoxValidEvent;
    }

    /// <summary>
    /// The host's kernel.
    /// </summary>
    public interface IQuaneVelKernel
    {
        /// <summary>The open project.</summary>
        IQuaneVelProject Project { get; }
        /// <summary>The error log.</summary>
        IQuaneVelErrorHandler ErrorHandler { get; }
    }

    /// <summary>
    /// Facts about the installation.
    /// </summary>
    public interface IQuaneVelSystemInformation
    {
        /// <summary>Folder that holds the add-ins' language files.</summary>
        string LanguagePath { get; }
    }

    /// <summary>
    /// The host's error log.
    /// </summary>
    public interface IQuaneVelErrorHandler
    {
        /// <summary>Adds an entry about the given object.</summary>
        IAsyncResult BeginAdd(string requestId, IQuaneVelDescriptor source, string description, AsyncCallback callback, object state);
    }

    /// <summary>
    /// The host's project: its nodes and what can be done with them.
    /// </summary>
    public interface IQuaneVelProject
    {
        /// <summary>Every node of the project.</summary>
        ReadOnlyCollection<IQuaneVelProjectNode> Collection { get; }
        /// <summary>Connects a node, and the devices above it first.</summary>
        IAsyncResult BeginConnectNode(string requestId, string nodeId, bool childs, bool interactive, AsyncCallback callback, object state);
        /// <summary>Ends BeginConnectNode.</summary>
        bool EndConnectNode(IAsyncResult asyncResult);
        /// <summary>Disconnects a node and everything below it.</summary>
        IAsyncResult BeginDisconnectNode(string requestId, string nodeId, bool interactive, AsyncCallback callback, object state);
        /// <summary>Ends BeginDisconnectNode.</summary>
        bool EndDisconnectNode(IAsyncResult asyncResult);
        /// <summary>Reads a connected device's data into the project.</summary>
        IAsyncResult BeginUploadNode(string requestId, string nodeId, bool childs, bool interactive, AsyncCallback callback, object state);
        /// <summary>Ends BeginUploadNode.</summary>
        bool EndUploadNode(IAsyncResult asyncResult);
        /// <summary>Writes the project's data into a connected device.</summary>
        IAsyncResult BeginDownloadNode(string requestId, string nodeId, bool childs, bool interactive, AsyncCallback callback, object state);
        /// <summary>Ends BeginDownloadNode.</summary>
        bool EndDownloadNode(IAsyncResult asyncResult);
        /// <summary>Cancels a pending connect; false when there was none.</summary>
        bool CancelConnect(IAsyncResult asyncResult);
        /// <summary>Cancels a pending disconnect; false when there was none.</summary>
        bool CancelDisconnect(IAsyncResult asyncResult);
        /// <summary>Cancels a pending upload; false when there was none.</summary>
        bool CancelUpload(IAsyncResult asyncResult);
        /// <summary>Cancels a pending download; false when there was none.</summary>
        bool CancelDownload(IAsyncResult asyncResult);
    }

    /// <summary>
    /// A node of the host's project.
    /// </summary>
    public interface IQuaneVelProjectNode
    {
        /// <summary>Id of the node.</summary>
        string Id { get; }
        /// <summary>Tag name of the node.</summary>
        string Tagname { get; }
        /// <summary>Address of the device.</summary>
        string Address { get; }
        /// <summary>Name of the device type.</summary>
        string DeviceName { get; }
        /// <summary>Icon of the node.</summary>
        Icon Icon { get; }
        /// <summary>Kind of node.</summary>
        QuaneVelEnumProjectNodeTyp NodeTyp { get; }
        /// <summary>Online state of the node.</summary>
        QuaneVelEnumNodeOnlineState OnlineState { get; }
        /// <summary>The nodes above this one.</summary>
        ReadOnlyCollection<IQuaneVelProjectNode> Parents { get; }
        /// <summary>The nodes below this one.</summary>
        ReadOnlyCollection<IQuaneVelProjectNode> Children { get; }
        /// <summary>What the device's catalogue entry tells of it.</summary>
        IQuaneVelCatalogueObject CatalogueObject { get; }
        /// <summary>Raised when the online state changed.</summary>
        event EventHandler<QuaneVelEventBaseArgs> OnlineStateEvent;
        /// <summary>Raised when the tag name changed.</summary>
        event EventHandler<QuaneVelEventBaseArgs> TagnameEvent;
    }

    /// <summary>
    /// Catalogue entry of a device.
    /// </summary>
    public interface IQuaneVelCatalogueObject
    {
        /// <summary>Protocols the device needs from the node above it.</summary>
        ReadOnlyCollection<QuaneVelProtocol> RequiredProtocols { get; }
        /// <summary>Protocols the device offers to the nodes below it.</summary>
        ReadOnlyCollection<QuaneVelProtocol> SupportedProtocols { get; }
        /// <summary>Whether the device supports the use case.</summary>
        bool UseCaseSupported(QuaneVelEnumDeviceUseCase useCase);
    }

    /// <summary>
    /// Text an add-in stores on a node.
    /// </summary>
    public interface IQuaneVelNodePersistentData
    {
        /// <summary>Reads the stored text.</summary>
        IAsyncResult BeginGetPersistentData(string requestId, object caller, AsyncCallback callback, object state);
        /// <summary>Ends BeginGetPersistentData; empty when nothing is stored.</summary>
        string EndGetPersistentData(IAsyncResult asyncResult);
        /// <summary>Stores the text.</summary>
        IAsyncResult BeginSetPersistentData(string requestId, object caller, string data, AsyncCallback callback, object state);
        /// <summary>Ends BeginSetPersistentData.</summary>
        bool EndSetPersistentData(IAsyncResult asyncResult);
    }
}
