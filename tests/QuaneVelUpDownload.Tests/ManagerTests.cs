/*
 * Builds Managers over the CDEVICES project and checks the tree they form, the protocols they
 * collect, selection by protocol, and selection saved and then restored by a fresh Manager. A
 * Manager is given either no root, so the top-level devices hang under a host node, or the id of a
 * project node that becomes the root.
 */
using System.Collections;
using System.Linq;
using PWID.Classes;
using PWUpDownload.BusinessObjects;
using Xunit;

namespace QuaneVelUpDownload.Tests
{
    /// <summary>
    /// The Manager's tree, protocols, selection and its persistent data.
    /// </summary>
    public class ManagerTests
    {
        #region Methods
        /// <summary>
        /// The names of the direct children, in tree order.
        /// </summary>
        private static string[] Names(Traversable t)
        {
            return t.Childs.Select(c => c.Name).ToArray();
        }

        [Fact]
        public void TreeHoldsTheTopLevelDevicesOrTheGivenRoot()
        {
            using (TestProject p = new TestProject(TestProject.CDEVICES))
            {
                using (Manager manager = p.NewManager())
                {
                    // Without a root id the host node is the root. Its children are sorted by name
                    // (Alpha, Gateway, Zeta), although the project lists them as Zeta, Gateway,
                    // Alpha. Childs[1] is the Gateway and its Childs[0] is the Folder.
                    Assert.Equal("HOST PC", manager.RootNode.Name);
                    Assert.Equal(new[] { "Alpha", "Gateway", "Zeta" }, Names(manager.RootNode));
                    Assert.Equal(new[] { "Flow", "Level", "Pressure", "Speed" }, Names(manager.RootNode.Childs[1].Childs[0]));
                    // Protocols come out as PROFIBUS, then HART, so index 0 is PROFIBUS and index
                    // 1 is HART in the tests below.
                    Assert.Equal(new[] { "PROFIBUS", "HART" }, manager.CollectedProtocols.Cast<QuaneVelProtocol>().Select(x => x.Id));
                }
                // With root "F", the Folder itself is the root and its devices are its children.
                using (Manager manager = p.NewManager("F"))
                {
                    Assert.Equal("F", ((UpDownNode)manager.RootNode).ID);
                    Assert.Equal(new[] { "Flow", "Level", "Pressure", "Speed" }, Names(manager.RootNode));
                }
            }
        }

        [Fact]
        public void SelectByProtocolSelectsTheDevicesUsingIt()
        {
            using (TestProject p = new TestProject(TestProject.CDEVICES))
            using (Manager manager = p.NewManager())
            {
                // D1 (HART), Z and the Folder are selected beforehand. Selecting by PROFIBUS
                // selects exactly D2 and D3, which require it, and clears the rest.
                TestProject.Select(manager, "D1", "Z");
                TestProject.Find(manager.RootNode, "F").Selected = true;
                QuaneVelProtocol profibus = (QuaneVelProtocol)manager.CollectedProtocols[0];

                manager.SelectByProtocol(new ArrayList { profibus }, manager.RootNode);

                Assert.True(TestProject.Find(manager.RootNode, "D2").Selected);
                Assert.True(TestProject.Find(manager.RootNode, "D3").Selected);
                Assert.False(TestProject.Find(manager.RootNode, "D1").Selected);
                Assert.False(TestProject.Find(manager.RootNode, "Z").Selected);
                Assert.False(TestProject.Find(manager.RootNode, "F").Selected);
            }
        }

        [Fact]
        public void SelectionIsSavedAndRestoredByANewManager()
        {
            using (TestProject p = new TestProject(TestProject.CDEVICES))
            {
                using (Manager manager = p.NewManager())
                {
                    TestProject.Select(manager, "D1");
                    // Index 1 is HART.
                    manager.SelectedProtocols = new ArrayList { manager.CollectedProtocols[1] };
                    Assert.True(manager.SavePersistentData());
                }
                using (Manager manager = p.NewManager())
                {
                    ArrayList reselected = new ArrayList();
                    // Each top-level device holds the whole selection, so each replays it.
                    manager.ReselectProtocolEvent += delegate(QuaneVelProtocol protocol) { reselected.Add(protocol.Id); };
                    // Loading restores the saved device selection and raises ReselectProtocolEvent
                    // for each saved protocol.
                    manager.LoadPersistentData();

                    Assert.True(TestProject.Find(manager.RootNode, "D1").Selected);
                    Assert.False(TestProject.Find(manager.RootNode, "D2").Selected);
                    // Distinct collapses the replays into one HART.
                    Assert.Equal(new[] { "HART" }, reselected.Cast<string>().Distinct());
                }
                // A Manager rooted at the Gateway also restores the selection of D1 below it.
                using (Manager manager = p.NewManager("GW"))
                {
                    manager.LoadPersistentData();
                    Assert.True(TestProject.Find(manager.RootNode, "D1").Selected);
                }
            }
        }
        #endregion
    }
}
