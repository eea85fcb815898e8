/*
 * Runs Connect, Disconnect, Upload and Download over the selected devices and waits for each to
 * finish. The results are checked through node states and the host nodes' online state and data.
 * Between runs, ResetNodeStates clears the states left behind. Later runs depend on what earlier
 * ones left online. The last test aborts runs that the host's larger delay keeps busy.
 */
using System.Threading;
using PWID.Enumerations;
using PWUpDownload.BusinessObjects;
using PWUpDownload.BusinessObjects.NodeFunctions;
using Xunit;

namespace QuaneVelUpDownload.Tests
{
    /// <summary>
    /// Connect, Disconnect, Upload and Download on the selected devices, run by the Manager's
    /// functions over the stand-in host's project.
    /// </summary>
    public class NodeFunctionTests
    {
        #region Methods
        /// <summary>
        /// A single device that is already online and supports upload; {0} receives the host delay.
        /// </summary>
        private const string CONLINEDEVICE =
            "<Project delay='{0}'><Node id='A' tag='Alpha' state='online' usecases='DTM_Online UPLOAD' deviceData='dev' projectData='prj' /></Project>";

        /// <summary>
        /// The node state the last run left on the tree node with this id.
        /// </summary>
        private static NodeState StateOf(Manager manager, string id)
        {
            return TestProject.Find(manager.RootNode, id).NodeState;
        }

        [Fact]
        public void ConnectConnectsTheParentsOnTheWayAndDisconnectTakesThemDown()
        {
            using (TestProject p = new TestProject(TestProject.CDEVICES))
            using (Manager manager = p.NewManager())
            {
                // D1 sits under the Gateway through the Folder.
                TestProject.Select(manager, "D1");

                // Connecting D1 also brings the Gateway online on the way.
                TestProject.RunAndWait(manager, manager.Functions.ConnectNF);
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "D1"));
                Assert.Equal(QuaneVelEnumNodeOnlineState.online, p.Node("GW").OnlineState);
                Assert.Equal(QuaneVelEnumNodeOnlineState.online, p.Node("D1").OnlineState);

                // Clears the states from the previous run so the next assertions see only this
                // run's results.
                manager.ResetNodeStates(manager.RootNode);
                TestProject.RunAndWait(manager, manager.Functions.DisconnectNF);
                // Only D1 is selected, yet the Gateway gets SUCCESS as well, since Disconnect
                // takes it down too.
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "GW"));
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "D1"));
                Assert.Equal(QuaneVelEnumNodeOnlineState.offline, p.Node("GW").OnlineState);
                Assert.Equal(QuaneVelEnumNodeOnlineState.offline, p.Node("D1").OnlineState);
            }
        }

        [Fact]
        public void UploadAndDownloadCopyTheDataAndDisconnectAfterwards()
        {
            using (TestProject p = new TestProject(TestProject.CDEVICES))
            using (Manager manager = p.NewManager())
            {
                // D2 (Flow) has no upload or download use case and so ends NOT_SUPPORTED. D4
                // (Speed) copies "dev4".
                TestProject.Select(manager, "D1", "D2", "D4");
                int gatewayChanges = 0;
                p.Node("GW").OnlineStateEvent += delegate { gatewayChanges++; };

                TestProject.RunAndWait(manager, manager.Functions.UploadNF);
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "D1"));
                Assert.Equal(NodeState.NOT_SUPPORTED, StateOf(manager, "D2"));
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "D4"));
                Assert.Equal("dev", p.Node("D1").ProjectData);
                Assert.Equal("dev4", p.Node("D4").ProjectData);
                // The gateway goes down after Pressure, is connected again for Speed and goes down
                // at the end.
                Assert.Equal(4, gatewayChanges);
                Assert.Equal(QuaneVelEnumNodeOnlineState.offline, p.Node("GW").OnlineState);
                Assert.Equal(QuaneVelEnumNodeOnlineState.offline, p.Node("D1").OnlineState);

                // Changes the project data so the download can be seen to write it into the device
                // data.
                p.Node("D1").ProjectData = "new";
                manager.ResetNodeStates(manager.RootNode);
                TestProject.RunAndWait(manager, manager.Functions.DownloadNF);
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "D1"));
                Assert.Equal(NodeState.NOT_SUPPORTED, StateOf(manager, "D2"));
                Assert.Equal("new", p.Node("D1").DeviceData);
                Assert.Equal(QuaneVelEnumNodeOnlineState.offline, p.Node("GW").OnlineState);
                Assert.Equal(QuaneVelEnumNodeOnlineState.offline, p.Node("D1").OnlineState);
            }
        }

        [Fact]
        public void DeviceWhoseParentIsOnlineIsConnectedForTheFunction()
        {
            using (TestProject p = new TestProject(TestProject.CDEVICES))
            using (Manager manager = p.NewManager())
            {
                // The Gateway is connected first and stays selected while D1 is added.
                TestProject.Select(manager, "GW");
                TestProject.RunAndWait(manager, manager.Functions.ConnectNF);
                TestProject.Select(manager, "D1");

                manager.ResetNodeStates(manager.RootNode);
                TestProject.RunAndWait(manager, manager.Functions.UploadNF);
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "D1"));
                Assert.Equal("dev", p.Node("D1").ProjectData);
                // D1 is left parent_online rather than taken offline, since its parent was online
                // before the run.
                Assert.Equal(QuaneVelEnumNodeOnlineState.parent_online, p.Node("D1").OnlineState);

                p.Node("D1").ProjectData = "new";
                manager.ResetNodeStates(manager.RootNode);
                TestProject.RunAndWait(manager, manager.Functions.DownloadNF);
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "D1"));
                Assert.Equal("new", p.Node("D1").DeviceData);
                Assert.Equal(QuaneVelEnumNodeOnlineState.parent_online, p.Node("D1").OnlineState);

                manager.ResetNodeStates(manager.RootNode);
                // Connect with both selected brings D1 itself online, and the Gateway stays
                // online.
                TestProject.RunAndWait(manager, manager.Functions.ConnectNF);
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "D1"));
                Assert.Equal(QuaneVelEnumNodeOnlineState.online, p.Node("D1").OnlineState);
                Assert.Equal(QuaneVelEnumNodeOnlineState.online, p.Node("GW").OnlineState);
            }
        }

        [Fact]
        public void DeviceConnectedBeforeTheRunStaysConnected()
        {
            // Device A is already online before any run.
            using (TestProject p = new TestProject(CONLINEDEVICE))
            using (Manager manager = p.NewManager())
            {
                TestProject.Select(manager, "A");

                TestProject.RunAndWait(manager, manager.Functions.UploadNF);
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "A"));
                Assert.Equal("dev", p.Node("A").ProjectData);
                // The upload does not take A offline afterwards.
                Assert.Equal(QuaneVelEnumNodeOnlineState.online, p.Node("A").OnlineState);

                manager.ResetNodeStates(manager.RootNode);
                TestProject.RunAndWait(manager, manager.Functions.ConnectNF);
                Assert.Equal(NodeState.SUCCESS, StateOf(manager, "A"));
                Assert.Equal(QuaneVelEnumNodeOnlineState.online, p.Node("A").OnlineState);
            }
        }

        [Fact]
        public void AbortStopsTheRunningFunction()
        {
            // A 300 ms host delay keeps the upload busy long enough for Abort to land during it.
            using (TestProject p = new TestProject(CONLINEDEVICE, null, 300))
            using (Manager manager = p.NewManager())
            {
                TestProject.Select(manager, "A");
                int finished = 0;
                NodeFunction.NodeFunctionFinishedEventHandler count = delegate { Interlocked.Increment(ref finished); };

                Upload upload = manager.Functions.UploadNF;
                upload.NodeFunctionFinishedEvent += count;
                upload.Run(manager.RootNode);
                // Run returns while the upload is still in progress.
                Assert.Equal(ACTIONSTATE.UPLOAD, upload.ActionState);
                upload.Abort();
                // Abort has raised the finished event by the time it returns.
                Assert.True(finished > 0);
                // Waits twice the host delay, so an upload that had not stopped would have written
                // "dev" by now.
                Thread.Sleep(600);
                Assert.Equal("prj", p.Node("A").ProjectData);
                Assert.NotEqual(NodeState.SUCCESS, StateOf(manager, "A"));

                finished = 0;
                // Taking A offline gives Connect work to do.
                p.Node("A").SetOnlineState(QuaneVelEnumNodeOnlineState.offline);
                Connect connect = manager.Functions.ConnectNF;
                // The counting handler is now attached to both functions. A count of exactly 1
                // means Connect finished once and Upload raised nothing more.
                connect.NodeFunctionFinishedEvent += count;
                connect.Run(manager.RootNode);
                connect.Abort();
                Assert.Equal(1, finished);
            }
        }
        #endregion
    }
}
