using System;
using PWUtil5;
using PWID;
using PWID.Enumerations;
using PWID.Classes;
using PWID.Interfaces;

using PWUpDownload.BusinessObjects.NodeFunctions;
using PWUpDownload.BusinessObjects.EventArg;
using System.Collections;
using System.Xml;

namespace PWUpDownload.BusinessObjects
{
  /// <summary>
  /// Manager.
  /// </summary>
  public class Manager : clsBase
  {
    #region fields
    /// <summary>QuaneVel project</summary>
    private IQuaneVelProject mPWProject;
    /// <summary>Collection of protocols</summary>
    private ArrayList mCollectedProtocols;
    /// <summary>Collection of selected protocols</summary>
    private ArrayList mSelectedProtocols = null;
    /// <summary>Representing the root node</summary>
    private Traversable mRootNode;
    /// <summary>Node functions classes</summary>
    private Functions mFunctions;
    #endregion

    #region methods
    /// <summary>
    /// Constructs the Manager.
    /// </summary>
    /// <param name="uikernel">UI kernel object</param>
    /// <param name="proj">QuaneVel project</param>
    /// <param name="root">explicit root instead of host</param>
    public Manager( IQuaneVelUIKernel uikernel, IQuaneVelProject proj, IQuaneVelProjectNode root )
    {
      // Without an explicit root, the tree is built under a synthetic host node whose children are
      // the project's top-level device nodes; with one, that node itself becomes the root
      // UpDownNode.
      mPWProject = proj;

      if( root == null )
      {
        ArrayList topNodes = new ArrayList();
        for( int i = 0; i < proj.Collection.Count; i++ )
        {
          IQuaneVelProjectNode projNode = proj.Collection[i];

          if( projNode.NodeTyp == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode )
          {
            // A device node with no parents is a top-level device and becomes a direct child of
            // the synthetic host node.
            if( projNode.Parents == null ||
                projNode.Parents.Count < 1 )
            {
              topNodes.Add( projNode );
            }
          }
        }

        mRootNode = new Traversable( topNodes );
      }
      else
        mRootNode = new UpDownNode( root );

      mCollectedProtocols = new ArrayList();
      mFunctions = new Functions( uikernel, mPWProject );

      // Protocols must be collected before any selection is restored, because ReselectProtocol
      // only finds IDs already in mCollectedProtocols.
      CollectProtocols( mRootNode );

      // Only device configuration nodes are subscribed, so folder nodes never raise NodeRefresh
      // through this manager.
      RegisterNodeEvents( mRootNode );
    }

    /// <summary>
    /// Dispose method.
    /// </summary>
    /// <param name="disposing">forces disposal if true</param>
    protected override bool Dispose( bool disposing )
    {
      // Handlers are removed before each node is disposed, so no node keeps the manager reachable
      // through its NodeChanged event.
      if( disposing )
      {
        if( mRootNode != null )
        {
          System.Collections.Generic.List<Traversable> nodeList = new System.Collections.Generic.List<Traversable>();
          // The whole subtree is flattened first, so every node, including the root, is disposed
          // exactly once.
          AddToList( nodeList, mRootNode );

          foreach( Traversable t in nodeList )
          {
            UpDownNode n = t as UpDownNode;
            if( n != null )
              n.NodeChanged -= new System.EventHandler( this.Node_NodeChanged );

            t.Dispose();
          }
        }

        if( mFunctions != null )
          mFunctions.Dispose();
      }

      // The fields are cleared even when disposing is false, so later calls see a null root and
      // skip the tree walk.
      mRootNode = null;
      mFunctions = null;

      return base.Dispose( disposing );
    }

    /// <summary>
    /// ProtocolAlreadyAdded.
    /// </summary>
    /// <param name="prot">QuaneVel protocol</param>
    /// <returns>bool</returns>
    private bool ProtocolAlreadyAdded( QuaneVelProtocol prot )
    {
      bool existing = false;

      QuaneVelProtocol current;
      // This is a linear scan by Id, so collecting protocols over the tree is quadratic in the
      // number of distinct protocols; identity is the Id, not the object.
      for( int i = 0; i < mCollectedProtocols.Count; i++ )
      {
        current = mCollectedProtocols[i] as QuaneVelProtocol;
        if( current.Id == prot.Id )
        {
          existing = true;
          break;
        }
      }

      return existing;
    }

    /// <summary>
    /// Search for a UpDownNode object with the provided ID.
    /// </summary>
    /// <param name="id">ID to search for.</param>
    /// <param name="t">Starting node.</param>
    /// <returns>The UpDownNode object with the given ID. Null if traversal did not find an UpDownNode with the ID.</returns>
    private UpDownNode GetNodeForID( string id, Traversable t )
    {
      // Depth-first search returns the first match in preorder; if the same ID appears twice, the
      // earlier node wins.
      UpDownNode retVal = t as UpDownNode;

      if( retVal != null
          && retVal.ID == id )
      {
        return retVal;
      }

      if( t.Childs != null && t.Childs.Length > 0 )
      {
        for( int i = 0; i < t.Childs.Length; i++ )
        {
          UpDownNode n = GetNodeForID( id, t.Childs[i] );
          if( n != null )
            return n;
        }
      }

      return null;
    }

    /// <summary>
    /// Search for a protocol with the provided ID.
    /// </summary>
    /// <param name="id">ID to search for.</param>
    /// <returns>The protocol with the provided ID. Null if the ID was not found in the protocol list.</returns>
    private QuaneVelProtocol GetProtocolForID( string id )
    {
      QuaneVelProtocol retVal = null;

      foreach( QuaneVelProtocol p in mCollectedProtocols )
      {
        if( p.Id == id )
        {
          retVal = p;
          break;
        }
      }

      return retVal;
    }

    /// <summary>
    /// Selects every UpDownNode object in the subtree which uses one of the provided protocols.
    /// </summary>
    /// <param name="protocols">Protocols to search for.</param>
    /// <param name="t">Starting node.</param>
    public void SelectByProtocol( ArrayList protocols, Traversable t )
    {
      // A null protocol list leaves all selections unchanged; an empty list deselects every device
      // in the subtree.
      if( protocols == null || t == null )
        return;

      UpDownNode currentNode = t as UpDownNode;
      if( currentNode != null &&
        currentNode.Type == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode )
      {
        ArrayList supportedProtocols = currentNode.GetUsedProtocols();
        // The node is cleared first, so a device that previously matched but no longer does ends
        // up deselected; setting false also clears IsImplicitlyConnected.
        currentNode.Selected = false;

        foreach( QuaneVelProtocol p in supportedProtocols )
        {
          foreach( QuaneVelProtocol p2 in protocols )
          {
            if( p.Id == p2.Id )
            {
              currentNode.Selected = true;
              break;
            }
          }

          if( currentNode.Selected )
            break;
        }
      }

      if( t.Childs != null && t.Childs.Length > 0 )
      {
        foreach( Traversable child in t.Childs )
        {
          SelectByProtocol( protocols, child );
        }
      }
    }

    /// <summary>Resets the NodeState of every child of the given root node.</summary>
    /// <param name="t">Traversable</param>
    public void ResetNodeStates( Traversable t )
    {
      UpDownNode currentNode = t as UpDownNode;
      if( currentNode != null &&
        currentNode.Type == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode )
      {
        // Only device nodes are reset to INACTIVE; folder and host nodes keep their state.
        currentNode.NodeState = NodeState.INACTIVE;
      }

      // find containers in subtree
      if( t.Childs != null && t.Childs.Length > 0 )
      {
        for( int i = 0; i < t.Childs.Length; i++ )
        {
          ResetNodeStates( t.Childs[i] );
        }
      }
    }

    /// <summary>
    /// Register NodeEvents
    /// </summary>
    /// <param name="t">Traversable t</param>
    private void RegisterNodeEvents( Traversable t )
    {
      UpDownNode currentNode = t as UpDownNode;
      if( currentNode != null &&
        currentNode.Type == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode )
      {
        currentNode.NodeChanged += new System.EventHandler( Node_NodeChanged );
      }

      // register event in every child
      if( t.Childs != null && t.Childs.Length > 0 )
      {
        for( int i = 0; i < t.Childs.Length; i++ )
        {
          RegisterNodeEvents( t.Childs[i] );
        }
      }
    }

    /// <summary>
    /// Add t and all childs of t to the list.
    /// </summary>
    /// <param name="list"></param>
    /// <param name="t"></param>
    private void AddToList(System.Collections.Generic.List<Traversable> list, Traversable t)
    {
      list.Add(t);
      // Childs is always a fresh, non-null array from Traversable, so no null check is needed
      // here.
      foreach (Traversable child in t.Childs)
      {
        AddToList(list, child);
      }
    }

    /// <summary>
    /// Collects all unique protocols for the supplied node and it's children.
    /// </summary>
    /// <param name="t">Traversable</param>
    private void CollectProtocols(Traversable t)
    {
      if (t == null)
        return;

      UpDownNode currentNode = t as UpDownNode;
      if (currentNode != null)
      {
        // GetUsedProtocols caches its result on the node, so the protocols reported here stay
        // fixed for the node's lifetime even if the project topology changes.
        ArrayList list = currentNode.GetUsedProtocols();
        for (int i = 0; i < list.Count; i++)
        {
          QuaneVelProtocol protocol = list[i] as QuaneVelProtocol;
          if (protocol != null && !ProtocolAlreadyAdded(protocol))
            mCollectedProtocols.Add(protocol);
        }
      }

      // find containers in subtree
      if (t.Childs != null && t.Childs.Length > 0)
      {
        for (int i = 0; i < t.Childs.Length; i++)
        {
          CollectProtocols(t.Childs[i]);
        }
      }
    }

    /// <summary>
    /// Event handler for the UpDownNodes.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">Event args.</param>
    private void Node_NodeChanged(object sender, EventArgs e)
    {
      // Only UpDownNode senders are forwarded, since NodeRefreshEventArgs needs the node.
      if( NodeRefresh != null )
      {
        UpDownNode n = sender as UpDownNode;
        if( n != null )
        {
          NodeRefresh(this, new NodeRefreshEventArgs( n ) );
        }
      }
    }
    #endregion

    #region NodeFunctions
    /// <summary>
    /// Reads persistent node information from node properties to restore the last selection for all nodes.
    /// </summary>
    public void LoadPersistentData()
    {
      // With an explicit root, only that node's data is read; otherwise each top-level device is
      // read in turn, and later entries add to the selections made by earlier ones.
      UpDownNode rootNode = mRootNode as UpDownNode;
      if( rootNode != null )
      {
        ExecuteRestoreSelection( rootNode );
        return;
      }

      // Every child of the host node is an UpDownNode, because the host constructor only adds
      // UpDownNode instances.
      foreach( UpDownNode tChild in mRootNode.Childs )
      {
        ExecuteRestoreSelection( tChild );
      }
    }

    /// <summary>
    /// Reads persistent node information from node properties to restore the last selection on a single node.
    /// </summary>
    /// <param name="n">UpDownNode</param>
    private void ExecuteRestoreSelection( UpDownNode n ) 
    {
      string data = n.GetPersistentData();
      // An empty string means nothing was stored, and it is skipped because LoadXml would throw on
      // it.
      if( data != "" )
        RestoreSelection( data );
    }

    /// <summary>
    /// Restores the last node selection.
    /// </summary> 
    /// <param name="xmldata">Persistent data in xml format.</param>
    private void RestoreSelection( string xmldata )
    {
      XmlDocument d = new XmlDocument();
      // A null resolver stops the stored XML from pulling in external entities or DTDs.
      d.XmlResolver = null;

      d.LoadXml( xmldata );
      XmlNodeList l1 = d.SelectNodes( "//Protocol" );
      XmlNodeList l2 = d.SelectNodes( "//Node" );

      // Protocols are replayed before nodes, so if a listener reselects by protocol, the
      // explicitly saved node selections are applied on top of it.
      if( l1.Count > 0 )
      {
        foreach( XmlNode p1 in l1 )
        {
          // An element without an id attribute throws a NullReferenceException here; the stored
          // format always writes one.
          string id = p1.Attributes["id"].Value;
          ReselectProtocol( id );
        }
      }

      if( l2.Count > 0 )
      {
        foreach( XmlNode p2 in l2 )
        {
          string id = p2.Attributes["id"].Value;
          ReselectNode( id );
        }
      }
    }

    /// <summary>
    /// Selects the given protocol.
    /// </summary>
    /// <param name="id">ID of the protocol.</param>
    private void ReselectProtocol( string id )
    {
      QuaneVelProtocol p = GetProtocolForID( id );
      // IDs that are no longer among the collected protocols are silently dropped.
      if( p != null && ReselectProtocolEvent != null )
        ReselectProtocolEvent( p );
    }

    /// <summary>
    /// Selects the given node.
    /// </summary>
    /// <param name="id">ID of the node.</param>
    private void ReselectNode( string id )
    {
      // Node IDs that no longer exist in the tree are silently ignored.
      UpDownNode n = GetNodeForID( id, mRootNode );
      if( n != null )
        n.Selected = true;

    }

    /// <summary>
    /// Build up the XML string for the persistent data.
    /// </summary>
    /// <returns>string in xml format</returns>
    private string GeneratePersistentData()
    {
      // The same document holds both lists, for example
      // "<PersistentData><SelectedProtocols><Protocol
      // id=\"A\"/></SelectedProtocols><SelectedNodes/>…".
      string data = "<?xml version=\"1.0\"?><PersistentData>";
      data += AddSelectedProtocols();
      data += AddSelectedNodes();
      data += "</PersistentData>";

      return data;
    }

    /// <summary>
    /// Add the list of selected protocols to the XML string.
    /// </summary>
    /// <returns>string in xml format</returns>
    private string AddSelectedProtocols()
    {
      string data = "<SelectedProtocols>";

      if( mSelectedProtocols != null )
      {
        foreach( QuaneVelProtocol p in mSelectedProtocols )
        {
          // The ID is inserted without XML escaping, so an ID containing quotes or angle brackets
          // would make RestoreSelection fail.
          data += string.Format( "<Protocol id=\"{0}\"/>", p.Id );
        }
      }

      data += "</SelectedProtocols>";
      return data;
    }

    /// <summary>
    /// Add all selected nodes to the XML string
    /// </summary>
    /// <returns>string in xml format</returns>
    private string AddSelectedNodes()
    {
      string data = "<SelectedNodes>";

      ArrayList nodeEntries = new ArrayList();
      NodeEntries( nodeEntries, mRootNode );

      foreach( string n in nodeEntries )
      {
        data += n;
      }

      data += "</SelectedNodes>";
      return data;
    }

    /// <summary>
    /// Create entries for each selected node in XML format
    /// </summary>
    /// <param name="list">Arraylist where node entries are collected</param>
    /// <param name="t">Traversable node</param>
    private void NodeEntries( ArrayList list, Traversable t )
    {
      UpDownNode currentNode = t as UpDownNode;
      // Only selected device configuration nodes are written; folders can never be selected,
      // because the Selected setter ignores them.
      if( currentNode != null &&
        currentNode.Type == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode &&
        currentNode.Selected )
      {
        list.Add( string.Format( "<Node id=\"{0}\"/>", currentNode.ID ) );
      }
      if( t.Childs != null && t.Childs.Length > 0 )
      {
        for( int i = 0; i < t.Childs.Length; i++ )
        {
          NodeEntries( list, t.Childs[i] );
        }
      }
    }

    /// <summary>
    /// Starts the operation for persisting node information in node properties for all nodes.
    /// </summary>
    /// <returns>True if successful.</returns>
    public bool SavePersistentData()
    {
      UpDownNode rootNode = mRootNode as UpDownNode;
      if( rootNode != null )
      {
        return rootNode.SetPersistentData( GeneratePersistentData() );
      }

      // The same full-tree document is written to every top-level device, so each one can restore
      // the whole selection on its own; a failed write makes the result false.
      bool retVal = true;
      foreach( UpDownNode tChild in mRootNode.Childs )
      {
        if( !tChild.SetPersistentData( GeneratePersistentData() ) )
          retVal = false;
      }

      return retVal;
    }
    #endregion

    #region EventHandling
    /// <summary>Forces repainting of the tree view for a node.</summary>
    public event EventHandler<NodeRefreshEventArgs> NodeRefresh = null;
    /// <summary>Forces selecton of the given protocol.</summary>
    /// <param name="p">QuaneVel protocol</param>
    public delegate void ReselectProtocolHandler( QuaneVelProtocol p );
    /// <summary>Forces selecton of the given protocol.</summary>
    public ReselectProtocolHandler ReselectProtocolEvent = null;
    #endregion

    #region properties
    /// <summary>Represents the root node.</summary>
    public Traversable RootNode { get { return mRootNode; } }
    /// <summary>Collection of protocols.</summary>
    public ArrayList CollectedProtocols { get { return mCollectedProtocols; } }
    /// <summary>Collection of selected protocols.</summary>
    public ArrayList SelectedProtocols { get { return mSelectedProtocols; } set { mSelectedProtocols = value; } }
    /// <summary>Reference to a NodeFunction class.</summary>
    public Functions Functions { get { return mFunctions; } }
    /// <summary>The currently executed function.</summary>
    public NodeFunction CurrentExecutingFunction { get; set; }
    #endregion
  }
}
