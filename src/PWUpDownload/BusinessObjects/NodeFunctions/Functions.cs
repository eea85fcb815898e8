using PWUtil5;
using PWID.Interfaces;
using PWID.Enumerations;
using PWID.EventArgs;
using PWUpDownload.BusinessObjects;

namespace PWUpDownload.BusinessObjects.NodeFunctions
{
  public class Functions : clsBase
  {
    #region fields
    /// <summary>QuaneVel project</summary>
    private IQuaneVelProject mPWProject;
    /// <summary>Node function: Connect</summary>
    private Connect mConnectNF;
    /// <summary>Node function: Disonnect</summary>
    private Disconnect mDisconnectNF;
    /// <summary>Node function: Upload</summary>
    private Upload mUploadNF;
    /// <summary>Node function: Download</summary>
    private Download mDownloadNF;
    #endregion

    public Functions( IQuaneVelUIKernel uikernel, IQuaneVelProject proj )
    {
      mPWProject = proj;
      mConnectNF = new Connect( uikernel, mPWProject );
      mDisconnectNF = new Disconnect( uikernel, mPWProject );
      mUploadNF = new Upload( uikernel, mPWProject );
      mDownloadNF = new Download( uikernel, mPWProject );
    }

    /// <summary>
    /// Dispose method.
    /// </summary>
    /// <param name="disposing">forces disposal if true</param>
    protected override bool Dispose( bool disposing )
    {
      if( disposing )
      {
        if( mConnectNF != null )
          mConnectNF.Dispose();
        if( mDisconnectNF != null )
          mDisconnectNF.Dispose();
        if( mUploadNF != null )
          mUploadNF.Dispose();
        if( mDownloadNF != null )
          mDownloadNF.Dispose();
      }

      // mDisconnectNF is disposed above but not nulled here, so it still refers to the disposed
      // instance.
      mPWProject = null;
      mConnectNF = null;
      mUploadNF = null;
      mDownloadNF = null;

      return base.Dispose( disposing );
    }

    /// <summary>
    /// This resets the state of all four node functions; it throws if called after Dispose, because
    /// the fields are then null.
    /// </summary>
    public void ResetClassVariables()
    {
      mConnectNF.ResetClassVariables(); 
      mDisconnectNF.ResetClassVariables();
      mUploadNF.ResetClassVariables();
      mDownloadNF.ResetClassVariables();
    }

    #region properties
    /// <summary>Reference to the Connect Nodefunction class.</summary>
    public Connect ConnectNF { get { return mConnectNF; } }
    /// <summary>Reference to the Disconnect Nodefunction class.</summary>
    public Disconnect DisconnectNF { get { return mDisconnectNF; } }
    /// <summary>Reference to the Upload Nodefunction class.</summary>
    public Upload UploadNF { get { return mUploadNF; } }
    /// <summary>Reference to the Download Nodefunction class.</summary>
    public Download DownloadNF { get { return mDownloadNF; } }
    #endregion
  }
}
