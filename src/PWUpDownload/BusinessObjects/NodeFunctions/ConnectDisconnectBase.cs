using PWUtil5;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUpDownload.BusinessObjects;

namespace PWUpDownload.BusinessObjects.NodeFunctions
{
  /// <summary>
  /// Abstract base class for the connect and disconnect functions.
  /// </summary>
  public abstract class ConnectDisconnectBase : NodeFunction
  {
    /// <summary>
    /// Constructs the class.
    /// </summary>
    /// <param name="uikernel">UI kernel object</param>
    /// <param name="proj">QuaneVel project</param>
    public ConnectDisconnectBase( IQuaneVelUIKernel uikernel, IQuaneVelProject proj )
      : base( uikernel, proj )
    { }

    public override void Abort()
    {
      base.Abort();
      // The finished event is raised on abort, so listeners waiting for completion are released.
      RaiseNodeFunctionFinishedEvent();
    }
  }
}
