/*
 * Uses MainForm over a Manager as a person would. Controls are looked up by name, D1 is checked in
 * the tree, Upload is clicked, and the message loop is pumped until the run ends. The test then
 * checks the status, the button states, the node text and the copied data.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using PWUpDownload.BusinessObjects;
using PWUpDownload.GUI;
using Xunit;

namespace QuaneVelUpDownload.Tests
{
    /// <summary>
    /// The add-in's window over a Manager, used as a person does.
    /// </summary>
    public class MainFormTests
    {
        #region Methods
        /// <summary>
        /// With searchAllChildren true, Controls.Find also looks inside nested containers. Single
        /// throws unless exactly one control has the name.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Searches depth first for the tree node whose Tag is the UpDownNode with this ID. Nodes
        /// without such a tag are searched through but never match.
        /// </summary>
        private static TreeNode TreeNodeOf(TreeNodeCollection nodes, string id)
        {
            foreach (TreeNode treeNode in nodes)
            {
                UpDownNode node = treeNode.Tag as UpDownNode;
                TreeNode found = (node != null && node.ID == id) ? treeNode : TreeNodeOf(treeNode.Nodes, id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        [Fact]
        public void UploadOnTheCheckedDeviceShowsItsState()
        {
            using (TestProject p = new TestProject(TestProject.CDEVICES))
            using (Manager manager = p.NewManager())
            using (MainForm form = new MainForm(manager, p.Addin))
            {
                form.Show();
                Button upload = Find<Button>(form, "m_UploadButton");

                // With nothing checked, the click only reports it in the status label, and Upload
                // stays enabled.
                upload.PerformClick();
                Assert.Equal("No device is selected.", Find<Label>(form, "m_Status").Text);
                Assert.True(upload.Enabled);

                TreeNode pressure = TreeNodeOf(Find<TreeView>(form, "m_Tree").Nodes, "D1");
                // Checking the tree node marks the matching model node as Selected.
                pressure.Checked = true;
                Assert.True(TestProject.Find(manager.RootNode, "D1").Selected);
                upload.PerformClick();
                // While the upload runs, Upload is disabled and Abort is enabled.
                Assert.False(upload.Enabled);
                Assert.True(Find<Button>(form, "m_AbortButton").Enabled);

                // Pumps messages so the form can process the run's updates. The loop gives up
                // after 5 seconds, and the next assert then fails.
                Stopwatch watch = Stopwatch.StartNew();
                while (!upload.Enabled && watch.ElapsedMilliseconds < 5000)
                {
                    Application.DoEvents();
                }
                Assert.True(upload.Enabled);
                // The tree node's text ends with the device's state.
                Assert.EndsWith("SUCCESS", pressure.Text);
                Assert.Equal("dev", p.Node("D1").ProjectData);
                form.Close();
            }
        }
        #endregion
    }
}
