using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PWID.Interfaces;
using PWUpDownload;
using PWUpDownload.BusinessObjects;
using PWUpDownload.BusinessObjects.NodeFunctions;
using QuaneVelHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuaneVelUpDownload.Tests
{
    /// <summary>
    /// A project of the stand-in host in a temporary file, with the add-in initialised over it as the
    /// host does; standard output is captured while it lives.
    /// </summary>
    internal sealed class TestProject : IDisposable
    {
        #region Internal Vars
        /// <summary>
        /// A gateway with a folder of devices: Pressure (HART, all use cases), Flow (PROFIBUS, no
        /// upload or download), Level (PROFIBUS, can't be reached), Speed (HART); Alpha and Zeta
        /// stand alone.
        /// </summary>
        public const string CDEVICES =
            "<Project delay='{0}'>" +
            "<Node id='Z' tag='Zeta' usecases='DTM_Online' />" +
            "<Node id='GW' tag='Gateway' supported='HART PROFIBUS' usecases='DTM_Online'>" +
            "<Node type='FolderNode' id='F' tag='Folder'>" +
            "<Node id='D1' tag='Pressure' required='FF HART' usecases='DTM_Online Download UPLOAD' deviceData='dev' projectData='prj' />" +
            "<Node id='D2' tag='Flow' required='PROFIBUS' usecases='DTM_Online' />" +
            "<Node id='D3' tag='Level' required='PROFIBUS' usecases='DTM_Online Download UPLOAD' reachable='false' />" +
            "<Node id='D4' tag='Speed' required='HART' usecases='DTM_Online Download UPLOAD' deviceData='dev4' />" +
            "</Node></Node>" +
            "<Node id='A' tag='Alpha' usecases='DTM_Online' />" +
            "</Project>";

        private const string CREGKEY = @"Software\QuaneVel\QuaneVel 4.0\PWADDIN\{A42BF6D6-B81F-4afc-AA1E-E57B848CBC79}";

        private readonly string mPath = Path.GetTempFileName();
        private readonly Control mInvoker = new Control();
        private readonly StringWriter mOutput = new StringWriter();
        private readonly TextWriter mOldOutput = Console.Out;
        #endregion

        #region ctor
        /// <summary>
        /// Writes the project, sets ErrorBehaviour in the registry (null: absent) and initialises
        /// the add-in.
        /// </summary>
        public TestProject(string xml, string errorBehaviour = null, int delay = 20)
        {
            File.WriteAllText(mPath, string.Format(xml, delay));
            mInvoker.CreateControl();
            Console.SetOut(TextWriter.Synchronized(mOutput));
            Kernel = new HostKernel(mPath, mInvoker);
            if (errorBehaviour != null)
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(CREGKEY))
                {
                    key.SetValue("ErrorBehaviour", errorBehaviour);
                }
            }
            try
            {
                Assert.True(Addin.EndInitialise(Addin.BeginInitialise(Kernel, null, null)));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(CREGKEY, false);
            }
        }
        #endregion

        #region Properties
        public HostKernel Kernel { get; private set; }
        public AddinBase Addin { get; } = new AddinBase();
        public string Output { get { return mOutput.ToString(); } }
        #endregion

        #region Methods
        public HostNode Node(string id)
        {
            return Kernel.Project.Find(id);
        }

        public Manager NewManager(string rootId = null)
        {
            return new Manager(Kernel, Kernel.Project, rootId == null ? null : Node(rootId));
        }

        /// <summary>
        /// Selects the devices with the given ids in the manager's tree.
        /// </summary>
        public static void Select(Manager manager, params string[] ids)
        {
            foreach (string id in ids)
            {
                Find(manager.RootNode, id).Selected = true;
            }
        }

        public static UpDownNode Find(Traversable t, string id)
        {
            UpDownNode node = t as UpDownNode;
            if (node != null && node.ID == id)
            {
                return node;
            }
            foreach (Traversable child in t.Childs)
            {
                node = Find(child, id);
                if (node != null)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the function over the manager's tree and waits for its finished event.
        /// </summary>
        public static void RunAndWait(Manager manager, NodeFunction function)
        {
            using (ManualResetEvent finished = new ManualResetEvent(false))
            {
                NodeFunction.NodeFunctionFinishedEventHandler handler = delegate { finished.Set(); };
                function.NodeFunctionFinishedEvent += handler;
                function.Run(manager.RootNode);
                Assert.True(finished.WaitOne(5000), function.Name + " did not finish");
                function.NodeFunctionFinishedEvent -= handler;
            }
        }

        public void Dispose()
        {
            Console.SetOut(mOldOutput);
            mInvoker.Dispose();
            File.Delete(mPath);
        }
        #endregion
    }
}
