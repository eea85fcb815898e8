/*
 * Shared base for the upload and download functions. It marks nodes lacking the use case as
 * NOT_SUPPORTED and extends Abort to cancel the in-flight asynchronous call.
 */
using System.Windows.Forms;
using PWID.Interfaces;
using PWID.EventArgs;
using PWID.Enumerations;
using PWUtil5;

namespace PWUpDownload.BusinessObjects.NodeFunctions
{
    public abstract class UploadDownloadBase : NodeFunction
    {
        protected UploadDownloadBase(IQuaneVelUIKernel uikernel, IQuaneVelProject proj)
            : base(uikernel, proj)
        {
        }

        protected override void SetNotSupportedWhenUpOrDownloadIsExecuted(UpDownNode node)
        {
            node.NodeState = NodeState.NOT_SUPPORTED;
        }

        protected override void CompleteFinishProcessIfNotAlreadyDone(bool success)
        {
        }

        public override void Abort()
        {
            mAbort = true;

            if (this.ExecutedNode != null)
            {
                PWDebug.ShowData(null, 0, string.Format("UpDownloadManager: CANCELLING current action for node id {0}.", this.ExecutedNode.ID));
                // Only if every pending call is cancelled does it drain the disconnect queue and
                // finish immediately; otherwise nothing further starts here.
                bool success = this.CancelAction();

                if (success)
                {
                    this.DisconnectImplicitlyConnectedNodesAndFinish();
                }

                PWDebug.ShowData(null, 0, string.Format("UpDownloadManager: CANCELLING started={0}.", success));
            }
        }
    }
}
