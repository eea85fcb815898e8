// Stand-in for the host application (it is not rebuilt): its kernel, error log and message boxes,
// with only what the add-in calls. Message boxes and error log entries are lines on standard output.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using PWID.Enumerations;
using PWID.EventArgs;
using PWID.Interfaces;

namespace QuaneVelHost
{
    /// <summary>
    /// The stand-in host's kernel over a project read from an XML file.
    /// </summary>
    public class HostKernel : IQuaneVelUIKernel, IQuaneVelKernel, IQuaneVelSystemInformation, IQuaneVelErrorHandler, IQuaneVelDescriptor
    {
        #region Internal Vars
        private readonly HostProject mProject;
        private readonly ISynchronizeInvoke mInvoker;
        private readonly List<string> mShownWindows = new List<string>();
        #endregion

        #region ctor
        /// <summary>
        /// Opens the project file; calls for the GUI thread go through the invoker.
        /// </summary>
        public HostKernel(string projectFile, ISynchronizeInvoke invoker)
        {
            mInvoker = invoker;
            mProject = new HostProject(projectFile, this);
        }
        #endregion

        #region Properties
        /// <summary>
        /// The open project.
        /// </summary>
        public HostProject Project { get { return mProject; } }

        /// <summary>
        /// Ids of the windows the add-in asked the host to show.
        /// </summary>
        public List<string> ShownWindows { get { return mShownWindows; } }
        #endregion

        #region Methods
        /// <summary>
        /// Raises ShowMessageBoxValidEvent for the node and, unless a handler cancels it, shows the
        /// message box as a line on standard output.
        /// </summary>
        internal void ShowMessageBox(HostNode node, string text)
        {
            QuaneVelEventShowMessageBoxValidArgs args = new QuaneVelEventShowMessageBoxValidArgs(node);
            EventHandler<QuaneVelEventShowMessageBoxValidArgs> handler = ShowMessageBoxValidEvent;
            if (handler != null)
            {
                handler(this, args);
            }
            if (!args.Cancel)
            {
                Console.WriteLine("Host message box: " + text);
            }
        }
        #endregion

        #region IQuaneVelUIKernel Members
        IQuaneVelKernel IQuaneVelUIKernel.QuaneVelKernel { get { return this; } }

        IQuaneVelSystemInformation IQuaneVelUIKernel.SystemInformation { get { return this; } }

        /// <summary>
        /// Runs calls on the host's GUI thread.
        /// </summary>
        public ISynchronizeInvoke GUIThreadInvoker { get { return mInvoker; } }

        /// <summary>
        /// Records the window asked for and completes.
        /// </summary>
        public IAsyncResult BeginShowModalWindow(string id, IQuaneVelDescriptor owner, QuaneVelEnumUserinterfaceType typ, string typinfo,
                                                 EventHandler<QuaneVelEventWindowArgs> windowEvent, AsyncCallback callback, object state)
        {
            lock (mShownWindows)
            {
                mShownWindows.Add(id);
            }
            Console.WriteLine("Host window: {0} {1}", typ, id);
            return HostNode.Completed(true, callback, state);
        }

        /// <summary>
        /// Raised before the host shows a message box.
        /// </summary>
        public event EventHandler<QuaneVelEventShowMessageBoxValidArgs> ShowMessageBoxValidEvent;
        #endregion

        #region IQuaneVelKernel Members
        IQuaneVelProject IQuaneVelKernel.Project { get { return mProject; } }

        IQuaneVelErrorHandler IQuaneVelKernel.ErrorHandler { get { return this; } }
        #endregion

        #region IQuaneVelSystemInformation Members
        /// <summary>
        /// The Language folder beside the program.
        /// </summary>
        public string LanguagePath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language"); }
        }
        #endregion

        #region IQuaneVelErrorHandler Members
        /// <summary>
        /// Writes the entry to standard output.
        /// </summary>
        public IAsyncResult BeginAdd(string requestId, IQuaneVelDescriptor source, string description, AsyncCallback callback, object state)
        {
            Console.WriteLine("Host error log: " + description);
            return HostNode.Completed(true, callback, state);
        }
        #endregion

        #region IQuaneVelDescriptor Members
        string IQuaneVelDescriptor.Id { get { return "QuaneVelHost"; } }

        QuaneVelEnumObjectTyp IQuaneVelDescriptor.ObjectTyp { get { return default(QuaneVelEnumObjectTyp); } }

        string IQuaneVelDescriptor.Name { get { return "QuaneVel host"; } }

        string IQuaneVelDescriptor.Description { get { return "Stand-in host"; } }
        #endregion
    }
}
