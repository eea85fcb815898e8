using PWUtil5;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUpDownload.BusinessObjects;
using System.Collections;

namespace PWUpDownload.BusinessObjects.NodeFunctions
{
  /// <summary>
  /// Class for connecting a node.
  /// </summary>
  public class Connect : ConnectDisconnectBase
  {
    protected override QuaneVelEnumDeviceUseCase UseCase
    {
      // Connect requires the device to support the online use case.
      get { return QuaneVelEnumDeviceUseCase.DTM_Online; }
    }

    /// <summary>Online states in which a node is not to be connected.</summary>
    protected override ArrayList ForbiddenOnlineStates
    {
      get
      {
        ArrayList retVal = new ArrayList();
        // A node that is already online is treated as forbidden for connecting.
        retVal.Add( QuaneVelEnumNodeOnlineState.reason_cant_connect_fail_internal );
        retVal.Add( QuaneVelEnumNodeOnlineState.online );

        return retVal;
      }
    }

    protected override bool InnerExecFunction( UpDownNode node, bool childs )
    {
      return ConnectNode( node.ID, childs );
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
    public Connect( IQuaneVelUIKernel uikernel, IQuaneVelProject proj )
      : base( uikernel, proj )
    { }

    /// <summary>
    /// Execute function depending on the online state of the node.
    /// </summary>
    /// <param name="node">UpDownNode</param>
    protected override void Execute( UpDownNode node )
    {
      // A node that is already online is passed over and counted as done, rather than failing.
      if( node.OnlineState == QuaneVelEnumNodeOnlineState.online )
      {
        ProcessNextNode( node, true );
        return;
      }

      base.Execute( node );
    }

    protected override void DisconnectImplicitlyConnectedNodesAndFinish()
    {
      // we shall not disconnect if we only connected
      Finish();
    }

    public override string Name
    {
      get { return GlobalConstants.CCONNECTFUNCTION; }
    }
  }
}
