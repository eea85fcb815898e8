using PWUtil5;
using PWID;
using PWID.Classes;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUpDownload.BusinessObjects;
using System.Collections;

namespace PWUpDownload.BusinessObjects.NodeFunctions
{
  /// <summary>
  /// Class for downloading a node.
  /// </summary>
  public class Download : UploadDownloadBase
  {
    /// <summary>Decides if a disconnect node function needs to be started.</summary>
    private bool m_NeedsConnect;

    protected override QuaneVelEnumDeviceUseCase UseCase
    {
      get { return QuaneVelEnumDeviceUseCase.Download; }
    }

    /// <summary>Online states in which a node is not to be downloaded.</summary>
    protected override ArrayList ForbiddenOnlineStates
    {
      get
      {
        ArrayList retVal = new ArrayList();
        // Download is allowed from both online and offline states, because an offline node is
        // connected first.
        retVal.Add( QuaneVelEnumNodeOnlineState.reason_cant_connect_fail_internal );

        return retVal;
      }
    }

    protected override bool InnerExecFunction( UpDownNode node, bool childs )
    {
      bool retVal = false;

      // This is a three-step run: START connects a node that is not online or downloads directly; CONNECT
      // downloads; DOWNLOAD disconnects again only if this run connected the node.
      switch( ActionState )
      {
        case ACTIONSTATE.START:
          {
            if( node.OnlineState == QuaneVelEnumNodeOnlineState.offline ||
              node.OnlineState == QuaneVelEnumNodeOnlineState.parent_online )
            {
              // m_NeedsConnect records that this run opened the connection, so that run
              // disconnects it afterwards and leaves other connections open.
              m_NeedsConnect = true;
              retVal = ConnectNode( node.ID, childs );
            }
            else
            {
              m_NeedsConnect = false;
              retVal = DownloadNode( node.ID, childs );
            }

            break;
          }
        case ACTIONSTATE.CONNECT:
          {
            retVal = DownloadNode( node.ID, childs );
            break;
          }
        case ACTIONSTATE.DOWNLOAD:
          {
            if( m_NeedsConnect )
              retVal = DisconnectNode( node );

            break;
          }
      }

      return retVal;
    }

    public override bool ActionFinished
    {
      get
      {
        bool finished = false;

        switch( ActionState )
        {
          case ACTIONSTATE.DOWNLOAD:
            {
              // Without a connect of its own, the run ends after the download; otherwise it ends
              // only after the disconnect step.
              finished = !m_NeedsConnect;
              break;
            }
          case ACTIONSTATE.DISCONNECT:
            {
              finished = true;
              break;
            }
        }

        return finished;
      }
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
    public Download( IQuaneVelUIKernel uikernel, IQuaneVelProject proj )
      : base( uikernel, proj )
    { }

    public override string Name
    {
      get { return GlobalConstants.CDOWNLOADFUNCTION; }
    }
  }
}
