using System;
using PWUtil5;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUpDownload.BusinessObjects;
using System.Collections;

namespace PWUpDownload.BusinessObjects.NodeFunctions
{
  /// <summary>
  /// Class for disconnecting a node.
  /// </summary>
  public class Disconnect : ConnectDisconnectBase
  {
    protected override QuaneVelEnumDeviceUseCase UseCase
    {
      get { return QuaneVelEnumDeviceUseCase.DTM_Online; }
    }

    /// <summary>Online states in which a node is not to be disconnected.</summary>
    protected override ArrayList ForbiddenOnlineStates
    {
      get
      {
        ArrayList retVal = new ArrayList();
        retVal.Add( QuaneVelEnumNodeOnlineState.reason_cant_connect_fail_internal );
        // Nodes that are already offline are not disconnected again.
        retVal.Add( QuaneVelEnumNodeOnlineState.offline );

        return retVal;
      }
    }

    protected override bool InnerExecFunction( UpDownNode node, bool childs )
    {
      return DisconnectNode( node );
    }

    protected override bool FlagParam
    {
      get { return false; }
    }

    /// <summary>
    /// Constructs the class.
    /// </summary>
    /// <param name="uikernel">UI kernel object</param>
    /// <param name="proj">QuaneVel project</param>
    public Disconnect( IQuaneVelUIKernel uikernel, IQuaneVelProject proj )
      : base( uikernel, proj )
    { }

    /// <summary>
    /// Look for implicitly connected parents.
    ///</summary>
    /// <param name="n">node to start with</param>
    protected override void CollectNodesToDisconnect( UpDownNode n )
    {
      // Starting from this node, implicitly connected ancestors are queued to be disconnected.
      HandleImplicitlyConnectedParent( n );
    }

    /// <summary>
    /// Handle all parents that have been implicitly connected.
    /// </summary>
    /// <param name="node">evaluated node</param>
    protected override void HandleImplicitlyConnectedParent( UpDownNode node )
    {
      if( node != null && node.Parent != null )
      {
        // Recursion reaches the root first, so parents are queued before their descendants.
        HandleImplicitlyConnectedParent( node.Parent );
      }

      if( node != null &&
          node.Type == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode &&
          node.IsImplicitlyConnected &&
        !NodeList.Contains( node ) )
      {
        NodeList.Add( node );
        // The flag is cleared when the node is queued, so it is never queued twice.
        node.IsImplicitlyConnected = false;
      }
    }

    /// <summary>
    /// Execute function depending on the online state of the node.
    /// </summary>
    /// <param name="node">UpDownNode</param>
    protected override void Execute( UpDownNode node)
    {
      // An offline node is skipped as already done.
      if (node.OnlineState == QuaneVelEnumNodeOnlineState.offline)
      {
        ProcessNextNode( node, true );
        return;
      }

      base.Execute(node);
    }

    public override string Name
    {
      get { return GlobalConstants.CDISCONNECTFUNCTION; }
    }
  }
}
