/*
 * Shows the manager's project tree with check boxes tied to each node's Selected flag, a checked
 * list of the protocols it collected, and buttons that start one of four node functions on the
 * root node. Checking a protocol gives the manager the full list of checked protocols, and the
 * manager selects nodes by it; the manager's NodeRefresh then redraws the matching tree node
 * through a node-to-TreeNode map. RunFunction resets node states, records the running function,
 * locks the controls and runs it; the function's finished event unlocks them on the UI thread.
 * Handlers attached in the constructor are detached on close, before the manager saves its
 * persistent data, which it loads on open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using PWID.Classes;
using PWID.Enumerations;
using PWUpDownload.BusinessObjects;
using PWUpDownload.BusinessObjects.EventArg;
using PWUpDownload.BusinessObjects.NodeFunctions;

namespace PWUpDownload.GUI
{
    /// <summary>
    /// The add-in's window: the project's devices in a tree whose check boxes select them, the
    /// protocols in use, and the buttons that run a node function on the selected devices.
    /// </summary>
    public class MainForm : Form
    {
        #region Internal Vars
        private readonly Manager mManager;
        /// <summary>
        /// The four functions whose finished event is subscribed in the constructor and
        /// unsubscribed on close; keeping them in one array makes both loops cover the same set.
        /// </summary>
        private readonly NodeFunction[] mFunctions;
        /// <summary>
        /// Filled by CreateTreeNode for UpDownNode tags only, so NodeRefresh can find the tree node
        /// of a model node; refreshes for nodes missing here are ignored.
        /// </summary>
        private readonly Dictionary<UpDownNode, TreeNode> mTreeNodes = new Dictionary<UpDownNode, TreeNode>();
        private readonly TreeView m_Tree = new TreeView();
        private readonly CheckedListBox m_Protocols = new CheckedListBox();
        private readonly Label m_Status = new Label();
        private readonly FlowLayoutPanel m_Buttons = new FlowLayoutPanel();
        /// <summary>
        /// Kept apart from the other buttons because its Enabled state is always the opposite of
        /// theirs.
        /// </summary>
        private readonly Button m_Abort;
        #endregion

        #region ctor
        /// <summary>
        /// Builds the window over the manager's tree and protocols.
        /// </summary>
        public MainForm(Manager manager, AddinBase addin)
        {
            mManager = manager;
            Text = addin.MainLanguage.GetString("NodeFunction", "MenuCaption", addin.Name);
            Width = 700;
            Height = 500;

            m_Tree.Name = "m_Tree";
            m_Tree.Dock = DockStyle.Fill;
            m_Tree.CheckBoxes = true;
            // The tree is built before the check handlers are attached, so the Checked values set
            // while building it are not written back to the nodes.
            m_Tree.Nodes.Add(CreateTreeNode(mManager.RootNode));
            m_Tree.ExpandAll();
            m_Tree.BeforeCheck += new TreeViewCancelEventHandler(Tree_BeforeCheck);
            m_Tree.AfterCheck += new TreeViewEventHandler(Tree_AfterCheck);

            m_Protocols.Name = "m_Protocols";
            m_Protocols.Dock = DockStyle.Right;
            m_Protocols.Width = 180;
            m_Protocols.CheckOnClick = true;
            m_Protocols.DisplayMember = "Id";
            // Filled before ItemCheck is hooked, so adding the items selects nothing.
            m_Protocols.Items.AddRange(mManager.CollectedProtocols.ToArray());
            m_Protocols.ItemCheck += new ItemCheckEventHandler(Protocols_ItemCheck);

            m_Status.Name = "m_Status";
            m_Status.Dock = DockStyle.Bottom;
            m_Status.Text = "Check the devices, or the protocols they use, and choose a function.";

            m_Buttons.Dock = DockStyle.Bottom;
            m_Buttons.Height = 36;
            Functions functions = mManager.Functions;
            mFunctions = new NodeFunction[] { functions.ConnectNF, functions.DisconnectNF, functions.UploadNF, functions.DownloadNF };
            AddButton("Connect", delegate { RunFunction(functions.ConnectNF); });
            AddButton("Disconnect", delegate { RunFunction(functions.DisconnectNF); });
            AddButton("Upload", delegate { RunFunction(functions.UploadNF); });
            AddButton("Download", delegate { RunFunction(functions.DownloadNF); });
            // Acts on the function RunFunction stored last; it is enabled only while that function
            // runs.
            m_Abort = AddButton("Abort", delegate { mManager.CurrentExecutingFunction.Abort(); });
            m_Abort.Enabled = false;
            AddButton("Close", delegate { Close(); });

            Controls.Add(m_Tree);
            Controls.Add(m_Protocols);
            Controls.Add(m_Status);
            Controls.Add(m_Buttons);

            foreach (NodeFunction function in mFunctions)
            {
                function.NodeFunctionFinishedEvent += new NodeFunction.NodeFunctionFinishedEventHandler(NodeFunction_Finished);
            }
            mManager.NodeRefresh += new EventHandler<NodeRefreshEventArgs>(Manager_NodeRefresh);
            mManager.ReselectProtocolEvent += new Manager.ReselectProtocolHandler(Manager_ReselectProtocol);
        }
        #endregion

        #region Methods
        private Button AddButton(string text, EventHandler click)
        {
            Button button = new Button();
            button.Name = "m_" + text + "Button";
            button.Text = text;
            button.Click += click;
            m_Buttons.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Builds the subtree depth-first with the model object as Tag. The node is registered in
        /// mTreeNodes before RefreshTreeNode and before its children are built.
        /// </summary>
        private TreeNode CreateTreeNode(Traversable t)
        {
            TreeNode treeNode = new TreeNode();
            treeNode.Tag = t;
            UpDownNode node = t as UpDownNode;
            if (node != null)
            {
                mTreeNodes[node] = treeNode;
            }
            RefreshTreeNode(treeNode);
            foreach (Traversable child in t.Childs)
            {
                treeNode.Nodes.Add(CreateTreeNode(child));
            }
            return treeNode;
        }

        /// <summary>
        /// Shows the node's tag, address and state, and its selection in the check box.
        /// </summary>
        private void RefreshTreeNode(TreeNode treeNode)
        {
            UpDownNode node = treeNode.Tag as UpDownNode;
            if (node == null)
            {
                treeNode.Text = ((Traversable)treeNode.Tag).Name;
                return;
            }
            treeNode.Text = string.Format("{0}   {1}   {2}", node.Tag, node.Address, node.NodeState);
            // The check box follows the model here; a change made this way raises AfterCheck,
            // which writes the same value back to Selected.
            if (treeNode.Checked != node.Selected)
            {
                treeNode.Checked = node.Selected;
            }
        }

        /// <summary>
        /// Depth-first search that stops at the first selected device configuration node. A
        /// selected folder does not count, but a selected device below it does.
        /// </summary>
        private static bool HasSelectedDevice(Traversable t)
        {
            UpDownNode node = t as UpDownNode;
            if (node != null && node.Type == QuaneVelEnumProjectNodeTyp.DeviceConfigurationNode && node.Selected)
            {
                return true;
            }
            foreach (Traversable child in t.Childs)
            {
                if (HasSelectedDevice(child))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the function on the selected devices; the window stays locked until it finishes.
        /// </summary>
        private void RunFunction(NodeFunction function)
        {
            // Without a selected device the function is not started and the window stays unlocked.
            if (!HasSelectedDevice(mManager.RootNode))
            {
                m_Status.Text = "No device is selected.";
                return;
            }
            mManager.ResetNodeStates(mManager.RootNode);
            // Must be set before LockDuringExecution, which reads this function's Name for the
            // status text.
            mManager.CurrentExecutingFunction = function;
            LockDuringExecution(true);
            // The window is unlocked only when this function raises its finished event.
            function.Run(mManager.RootNode);
        }

        /// <summary>
        /// Disables the tree, the protocols and the buttons while a function runs, and enables
        /// Abort.
        /// </summary>
        internal void LockDuringExecution(bool onOff)
        {
            m_Tree.Enabled = !onOff;
            m_Protocols.Enabled = !onOff;
            // Abort is one of these buttons, so it is disabled here and then enabled again below.
            foreach (Control button in m_Buttons.Controls)
            {
                button.Enabled = !onOff;
            }
            m_Abort.Enabled = onOff;
            m_Status.Text = onOff ? mManager.CurrentExecutingFunction.Name + " is running." : "Ready.";
        }
        #endregion

        #region EventHandling
        /// <summary>
        /// Reads the last selection when the window opens.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            mManager.LoadPersistentData();
        }

        /// <summary>
        /// Stores the selection when the window closes.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Removing a new delegate works because delegates compare by target and method, so the
            // handler added in the constructor is the one taken off.
            foreach (NodeFunction function in mFunctions)
            {
                function.NodeFunctionFinishedEvent -= new NodeFunction.NodeFunctionFinishedEventHandler(NodeFunction_Finished);
            }
            mManager.NodeRefresh -= new EventHandler<NodeRefreshEventArgs>(Manager_NodeRefresh);
            mManager.ReselectProtocolEvent -= new Manager.ReselectProtocolHandler(Manager_ReselectProtocol);
            // Runs after the handlers are detached, so no event from the manager reaches the
            // closing form.
            mManager.SavePersistentData();
            base.OnFormClosed(e);
        }

        private void NodeFunction_Finished(NodeFunction function)
        {
            // The finished event may come from another thread; BeginInvoke queues the unlock on
            // the UI thread and does not block the thread that raised it.
            if (InvokeRequired)
            {
                BeginInvoke(new LockDuringExecutionDelegate(LockDuringExecution), false);
            }
            else
            {
                LockDuringExecution(false);
            }
        }

        private void Manager_NodeRefresh(object sender, NodeRefreshEventArgs e)
        {
            TreeNode treeNode;
            if (!mTreeNodes.TryGetValue(e.Node, out treeNode))
            {
                return;
            }
            if (InvokeRequired)
            {
                // Same marshalling as NodeFunction_Finished, because the manager may raise
                // NodeRefresh from a worker thread.
                BeginInvoke(new Action<TreeNode>(RefreshTreeNode), treeNode);
            }
            else
            {
                RefreshTreeNode(treeNode);
            }
        }

        private void Manager_ReselectProtocol(QuaneVelProtocol p)
        {
            // IndexOf matches with the item's Equals, so p must be one of the list's items or
            // nothing is checked. SetItemChecked raises ItemCheck, which passes the new list on to
            // the manager.
            int index = m_Protocols.Items.IndexOf(p);
            if (index >= 0)
            {
                m_Protocols.SetItemChecked(index, true);
            }
        }

        private void Protocols_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the item's state changes, so the changing item is read from
            // e.NewValue and the others from the list. Example: items A, B and C with A checked,
            // and the user checks C, gives [A, C].
            ArrayList selected = new ArrayList();
            for (int i = 0; i < m_Protocols.Items.Count; i++)
            {
                bool isChecked = (i == e.Index) ? (e.NewValue == CheckState.Checked) : m_Protocols.GetItemChecked(i);
                if (isChecked)
                {
                    selected.Add(m_Protocols.Items[i]);
                }
            }
            mManager.SelectedProtocols = selected;
            // The manager selects the nodes that match these protocols, and its NodeRefresh events
            // then bring the tree's check boxes up to date.
            mManager.SelectByProtocol(selected, mManager.RootNode);
        }

        private void Tree_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            UpDownNode node = e.Node.Tag as UpDownNode;
            // Only UpDownNode tags that are not folders can be checked; plain Traversable nodes
            // and folders keep their check box state.
            e.Cancel = (node == null || node.Type == QuaneVelEnumProjectNodeTyp.FolderNode);
        }

        /// <summary>
        /// BeforeCheck lets through only nodes tagged with an UpDownNode, so the cast in this
        /// handler holds.
        /// </summary>
        private void Tree_AfterCheck(object sender, TreeViewEventArgs e)
        {
            ((UpDownNode)e.Node.Tag).Selected = e.Node.Checked;
        }
        #endregion
    }
}
