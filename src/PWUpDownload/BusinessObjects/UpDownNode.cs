using System;
using System.Collections;
using System.Collections.ObjectModel;
using PWUtil5;
using PWID.EventArgs;
using PWID.Enumerations;
using PWID.Classes;
using PWID.Interfaces;

using PWUpDownload.BusinessObjects.EventArg;

namespace PWUpDownload.BusinessObjects
{
  #region UpDownNode
  /// <summary>
  /// UpDownNode.
  /// </summary>
  public class UpDownNode : Traversable
  {
    #region fields
    /// <summary>Possible protocols for up/download.</summary>
    private ArrayList m_UsedProtocols;
    /// <summary>QuaneVel project node</summary>
    private IQuaneVelProjectNode m_ProjectNode;
    /// <summary>OnlineState</summary>
    private QuaneVelEnumNodeOnlineState mInitialOnlineState;
    /// <summary>Flags a selected node.</summary>
    private bool mSelected;
    /// <summary>Store parent node.</summary>
    private UpDownNode mParent;
    /// <summary>Current nodestate</summary>
    private NodeState mNodeState = NodeState.INACTIVE;
    #endregion

    /// <summary>
    /// Forces the node to repaint.
    /// </summary>
    public event EventHandler NodeChanged;
    /// <summary>
    /// Method for raising the NodeChanged event.
    /// </summary>
    private void OnNodeChanged()
    {
      // The event is raised synchronously on whatever thread changed the node.
      if (NodeChanged != null)
        NodeChanged(this, new EventArgs());
    }

    /// <summary>
    /// Property by which the initial online state can be changed.
    /// </summary>
    public QuaneVelEnumNodeOnlineState InitialOnlineState
    {
      get { return mInitialOnlineState; }
      set { mInitialOnlineState = value; }
    }

    /// <summary>
    /// Constructs an updown node.
    /// </summary>
    /// <param name="node">The project node.</param>
    public UpDownNode( IQuaneVelProjectNode node )
      : this( node, null )
    { }

    #region methods
    /// <summary>
    /// Constructs an updown node.
    /// </summary>
    /// <param name="node">The project node.</param>
    /// <param name="parent">The parent.</param>
    public UpDownNode( IQuaneVelProjectNode node, Traversable parent )
      : base( node )
    {
      m_ProjectNode = node;
      // The parent is null when it is the synthetic host Traversable rather than an UpDownNode.
      mParent = parent as UpDownNode;
      // These subscriptions keep the node alive through the project node until Dispose removes
      // them.
      m_ProjectNode.OnlineStateEvent += new System.EventHandler<QuaneVelEventBaseArgs>( this.Node_OnlineStateEvent );
      m_ProjectNode.TagnameEvent += new EventHandler<QuaneVelEventBaseArgs>( this.Node_TagnameEvent );
    }

    /// <summary>
    /// Dispose method.
    /// </summary>
    /// <param name="disposing">forces disposal if true</param>
    /// <returns></returns>
    protected override bool Dispose(bool disposing)
    {
      if (disposing)
      {
        if (m_ProjectNode != null)
        {
          m_ProjectNode.OnlineStateEvent -= new System.EventHandler<QuaneVelEventBaseArgs>(this.Node_OnlineStateEvent);
          m_ProjectNode.TagnameEvent -= new EventHandler<QuaneVelEventBaseArgs>(this.Node_TagnameEvent);
        }
      }

      // After disposal, most properties dereference m_ProjectNode and will throw.
      m_ProjectNode = null;
      return base.Dispose(disposing);
    }

    /// <summary>
    /// Check if this node is the parent of a node.
    /// </summary>
    /// <param name="id">ID of the node to check.</param>
    /// <returns>True if this node is the direct parent node.</returns>
    public bool IsParentOfNode(string id)
    {
      bool isParent = false;

      IQuaneVelProjectNode t = m_ProjectNode;
      if (t != null)
      {
        // Despite the summary, this walks every ancestor through the first-parent chain, so it
        // returns true for any ancestor with this ID, not only the direct parent.
        do
        {
          // ignore multiple parents
          if (t.Parents.Count > 0)
          {
            t = t.Parents[0];
            if (t != null && t.Id == id)
            {
              isParent = true;
              break;
            }
          }
          else
            t = null;
        } while (t != null);
      }


      return isParent;
    }

    /// <summary>
    /// Property for indicating the node state icon.
    /// </summary>
    public System.Drawing.Icon NodeIcon
    {
      get { return m_ProjectNode.Icon; }
    }

    /// <summary>
    /// Property for selecting the node.
    /// </summary>
    public bool Selected
    {
      get { return mSelected; }
      set
      {
        // Folder nodes can never be selected; setting the value is ignored, and the
        // implicit-connection flag is left untouched.
        if (Type == QuaneVelEnumProjectNodeTyp.FolderNode)
          return;

        // Deselecting always drops the implicit-connection mark, even when the node was already
        // unselected.
        if (! value)
          IsImplicitlyConnected = false;

        // NodeChanged fires only on an actual change, so repeated assignments don't cause
        // repaints.
        if (mSelected != value)
        {
          mSelected = value;
          OnNodeChanged();
        }
      }
    }

    /// <summary>
    /// Property for indicating the node ID.
    /// </summary>
    public string ID
    {
      get { return m_ProjectNode.Id; }
    }

    /// <summary>
    /// Property for indicating the node tag name.
    /// </summary>
    public string Tag
    {
      get { return m_ProjectNode.Tagname; }
    }

    /// <summary>
    /// Property for indicating the online state of the node.
    /// </summary>
    public QuaneVelEnumNodeOnlineState OnlineState
    {
      get
      {
        return m_ProjectNode.OnlineState;
      }
    }

    /// <summary>
    /// Property for indicating the protocols required by the device.
    /// </summary>
    public ReadOnlyCollection<QuaneVelProtocol> RequiredProtocols
    {
      get
      {
        return m_ProjectNode.CatalogueObject.RequiredProtocols;
      }
    }

    /// <summary>
    /// Property for indicating the protocols supported by the device.
    /// </summary>
    public ReadOnlyCollection<QuaneVelProtocol> SupportedProtocols
    {
      get
      {
        return m_ProjectNode.CatalogueObject.SupportedProtocols;
      }
    }

    /// <summary>
    /// Method for indicating the used protocols as the intersection of the 
    /// required protocols by the device and the supported protocols of the 
    /// next higher connection point.
    /// </summary>
    public ArrayList GetUsedProtocols()
    {
      // The result is computed once and cached; callers share the same list and must not modify
      // it.
      ArrayList retVal = m_UsedProtocols;
      if( retVal == null )
      {
        IQuaneVelProjectNode projectNode = null;

        m_UsedProtocols = new ArrayList();
        retVal = m_UsedProtocols;

        // A node without a parent gets an empty list, so top-level devices report no used
        // protocols.
        if( m_ProjectNode.Parents != null && m_ProjectNode.Parents.Count > 0 )
        {
          ReadOnlyCollection<QuaneVelProtocol> reqProts = m_ProjectNode.CatalogueObject.RequiredProtocols;
          ReadOnlyCollection<QuaneVelProtocol> supProts = null;
          String id = "";

          projectNode = m_ProjectNode.Parents[0];
          // at this point the protocols may depend on the folder state
          if( projectNode.NodeTyp == QuaneVelEnumProjectNodeTyp.FolderNode )
          {
            projectNode = projectNode.Parents[0];
          }
          supProts = projectNode.CatalogueObject.SupportedProtocols;

          // The order follows the device's required protocols. For example, required {A,B,C} and
          // supported {C,A} give [A,C].
          for( int i = 0; i < reqProts.Count; i++ )
          {
            id = reqProts[i].Id;

            for( int j = 0; j < supProts.Count; j++ )
            {
              if( id == supProts[j].Id )
              {
                m_UsedProtocols.Add( reqProts[i] );
                break;
              }
            }
          }
        }
      }

      return retVal;
    }

    /// <summary>
    /// Property for indicating the node type of the node.
    /// </summary>
    public QuaneVelEnumProjectNodeTyp Type
    {
      get { return m_ProjectNode.NodeTyp; }
    }

    /// <summary>
    /// Property for indicating the node's address.
    /// </summary>
    public string Address
    {
      get { return m_ProjectNode.Address; }
    }

    /// <summary>
    /// Method for indicating the supported use cases of a node.
    /// </summary>
    /// <param name="useCase">The use case.</param>
    /// <returns>true if supported.</returns>
    public bool UseCaseSupported(QuaneVelEnumDeviceUseCase useCase)
    {
      return m_ProjectNode.CatalogueObject.UseCaseSupported(useCase);
    }
 
    /// <summary>
    /// Gets the persistent data for the given node.
    /// </summary>
    /// <returns>Persistent data for the given node in xml format.</returns>
    public string GetPersistentData()
    {
      string retVal = "";
      // A null IAsyncResult yields an empty string, which callers treat as no stored data.
      IAsyncResult ar = ((IQuaneVelNodePersistentData)m_ProjectNode).BeginGetPersistentData(clsGuid.GetGuid(false), this, null, null);
      if (ar != null)
      {
        retVal = ((IQuaneVelNodePersistentData)m_ProjectNode).EndGetPersistentData(ar);
      }

      return retVal;
    }

    /// <summary>
    /// Sets consolidated information at the node.
    /// </summary>
    /// <param name="xmldata">consolidated information stored</param>
    /// <returns>true if successful</returns>
    public bool SetPersistentData( string xmldata )
    {
      bool retVal = false;
      // The result is false when the node does not start the asynchronous write.
      IAsyncResult ar = (m_ProjectNode as IQuaneVelNodePersistentData).BeginSetPersistentData( clsGuid.GetGuid(false), this, xmldata, null, null );
      if( ar != null )
      {
        retVal = (m_ProjectNode as IQuaneVelNodePersistentData).EndSetPersistentData( ar );
      }

      return retVal;
    }

    /// <summary>
    /// Returns the current node state.
    /// </summary>
    public NodeState NodeState
    {
      get
      {
        return mNodeState;
      }
      set
      {
        // Repeated assignment of the same state neither logs nor repaints.
        if( mNodeState != value )
        {
          PWDebug.ShowData( null, 0, String.Format( "UpDownloadManager: New NodeState '{0}' for node id {1}.", value, this.ID ) );

          mNodeState = value;
          this.OnNodeChanged();
        }
      }
    }

    /// <summary>
    /// Returns the parent of the node.
    /// </summary>
    public UpDownNode Parent { get { return mParent; } set { mParent = value; } }
    /// <summary>
    /// Returns the IQuaneVelProjectNode.
    /// </summary>
    public IQuaneVelProjectNode ProjectNode { get { return m_ProjectNode; } }
    /// <summary>
    /// If true, the DTM has been connected implicitly.
    /// </summary>
    public bool IsImplicitlyConnected { get; set; }
    /// <summary>
    /// Gets the device type.
    /// </summary>
    public string DeviceType 
    { 
      get 
      { 
        return m_ProjectNode.DeviceName; 
      } 
    }
    #endregion

    #region EventHandling
    /// <summary>
    /// Called by node when tag name changes.
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event args</param>
    void Node_TagnameEvent( object sender, PWID.EventArgs.QuaneVelEventBaseArgs e )
    {
      // The name is refreshed from the project node, but the parent's child order, sorted by name
      // at construction, is not re-sorted.
      if( m_ProjectNode != null )
        this.Name = m_ProjectNode.Tagname;

      OnNodeChanged();
    }

    /// <summary>
    /// Called by node when online state changed.
    /// </summary>
    /// <param name="sender">sender object</param>
    /// <param name="e">event args</param>
    private void Node_OnlineStateEvent( object sender, PWID.EventArgs.QuaneVelEventBaseArgs e )
    {
      OnNodeChanged();
    }
    #endregion
  }
  #endregion

  #region Traversable
  /// <summary>
  /// Traversable.
  /// </summary>
  public class Traversable : clsPWBase, IComparable
  {
    #region fields
    /// <summary>List of Traversables</summary>
    private ArrayList mChilds = new ArrayList();
    #endregion

    #region methods
    /// <summary>
    /// Traversable.
    /// </summary>
    /// <param name="childs">List of child Traversables</param>
    public Traversable( ArrayList childs )
    {
      // The host node's fixed name also takes part in CompareTo sorting.
      Name = "HOST PC";
      if( childs != null && childs.Count > 0 )
      {
        mChilds.Clear();
        
        foreach( IQuaneVelProjectNode projNode in childs )
        {
          // Each entry must be an IQuaneVelProjectNode; any other type throws an
          // InvalidCastException in the foreach cast.
          mChilds.Add( new UpDownNode( projNode, this ) );
        }
      }

      // Children are sorted by Name through CompareTo, so the display order is alphabetical by tag
      // name.
      mChilds.Sort();
    }

    /// <summary>
    /// Traversable.
    /// </summary>
    /// <param name="pn">root node</param>
    public Traversable( IQuaneVelProjectNode pn ) 
    {
      if( pn != null )
        Name = pn.Tagname;
      InitChilds( pn );
    }

    /// <summary>
    /// Initialize child nodes.
    /// </summary>
    /// <param name="pn">root node</param>
    private void InitChilds( IQuaneVelProjectNode pn )
    {
      mChilds.Clear();

      // A null pn throws here, even though the constructor guards the Name assignment.
      if( pn.Children != null && pn.Children.Count > 0 )
      {
        int count = pn.Children.Count;
        for( int i = 0; i < count; i++ )
        {
          mChilds.Add( new UpDownNode( pn.Children[i], this ) );
        }

        mChilds.Sort();
      }
    }

    /// <summary>
    /// CompareTo.
    /// </summary>
    /// <param name="obj">to compare with</param>
    public int CompareTo( object obj )
    {
      Traversable t = obj as Traversable;
      if( t != null )
        return Name.CompareTo( t.Name );

      return 0;
    }
    #endregion

    #region properties
    /// <summary>
    /// Name.
    /// </summary>
    public virtual string Name { get; protected set; }
    /// <summary>
    /// Childs.
    /// </summary>
    public Traversable[] Childs
    {
      get
      {
        // Each call returns a new array copy, so changes to the array don't affect the node's
        // children.
        return (Traversable[])mChilds.ToArray( typeof( Traversable ) );
      }

      set
      {
        // The setter replaces the children without sorting them.
        mChilds.Clear();
        if( value != null )
        {
          foreach( Traversable node in value )
          {
            mChilds.Add( node );
          }
        }
      }
    }
    #endregion
  }
  #endregion
}
