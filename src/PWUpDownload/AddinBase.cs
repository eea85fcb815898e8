/*
 * Implements a host add-in that offers an up-/download menu entry on catalogue nodes and opens a
 * modal MainForm around a Manager. Each host call follows one pattern. A Begin method packs its
 * arguments and a new AsyncResult into an ActionParameter object and hands it, with a private
 * Action method, to AsyncResultFactory.StartAction. The matching End method then reads the result
 * back. Each Action method catches any exception and completes the async result with it instead of
 * a value. BeginInitialise has to run first, since it fills the kernel, project and language
 * fields the other actions use. GetMenu stores a root node that StartApplication later passes to
 * the Manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using PWID;
using PWID.Classes;
using PWID.Enumerations;
using PWID.EventArgs;
using PWID.Interfaces;
using PWUpDownload.BusinessObjects;
using PWUpDownload.GUI;
using PWUtil5;


namespace PWUpDownload
{
    public class AddinBase : clsPWBase, IQuaneVelAddinKernel, IQuaneVelDescriptor, IQuaneVelControlInformation
    {
        #region Internal Vars
        private IQuaneVelSystemInformation m_SystemInformation;
        private clsLanguage m_MainLanguage;
        /// <summary>
        /// Set in ActionInitialise; ActionGetMenu reads its Collection count and
        /// ActionStartApplication passes it to each new Manager.
        /// </summary>
        private IQuaneVelProject mPWProject;

        private IQuaneVelUIKernel m_PWUIKernel;
        /// <summary>
        /// Non-null only while the modal MainForm is open; ActionStartApplication disposes it when
        /// the dialog closes and then resets it to null.
        /// </summary>
        private Manager mManager;
        private IQuaneVelErrorHandler mPWErrorHandler;
        /// <summary>
        /// Node from the last GetMenu call that produced the menu entry, or null when that call had
        /// no node; calls that offer no entry leave the previous value in place.
        /// </summary>
        private IQuaneVelProjectNode mRootNode;
        #endregion

        #region ctor
        public AddinBase()
            : base()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Fixed identity under which the host registers this add-in; the registry lookup in
        /// GetErrorBehaviour uses the same constant.
        /// </summary>
        protected override string IQuaneVelDescriptor_id
        { get { return GlobalConstants.CCLASSUUID_AddinBase; } }

        protected override QuaneVelEnumObjectTyp IQuaneVelDescriptor_ObjectTyp
        { get { return QuaneVelEnumObjectTyp.Addin; } }

        protected override string IQuaneVelInfomation_Name { get { return this.Name; } }
        protected override string IQuaneVelInfomation_Description { get { return "QuaneVel Up-/Download-Manager"; } }

        public QuaneVelEnumAddinTyp AddinTyp { get { return QuaneVelEnumAddinTyp.Normal; } }

        public Manager Manager
        {
            get
            {
                return mManager;
            }
        }

        internal IQuaneVelKernel PWBO
        {
            get { return m_PWBO; }
        }

        public clsLanguage MainLanguage { get { return m_MainLanguage; } }

        public event EventHandler<QuaneVelEventMenuChangedArgs> MenuChangedEvent;

        private const string CDEFMENUCAPTION = "Up-/Download-Manager";

        public string Name
        {
            get
            {
                return CDEFMENUCAPTION;
            }
        }

        /// <summary>
        /// Starts as the fixed caption and is replaced by the localised text on each SetLanguage
        /// call; the menu item built in ActionGetMenu copies the current value.
        /// </summary>
        private string m_MenuCaption = CDEFMENUCAPTION;

        #endregion

        #region IQuaneVelAddinKernel Members


        /// <summary>
        /// Passed as the menu item's type info; ActionStartApplication opens the dialog only when
        /// it receives this exact string back.
        /// </summary>
        private const string CUIPWUPDOWNLOADPLUGINLOAD = "###PWUPDOWNLOADPLUGINLOAD###";

        /// <summary>
        /// Worker for BeginGetMenu: builds at most one menu item and completes the async result
        /// with that list, with null when no item applies, or with the caught exception.
        /// </summary>
        private void ActionGetMenu(object state)
        {
            PWDebug.TraceIn();
            List<QuaneVelMenuItem> mi = null;

            ActionParameterResult2<QuaneVelEnumMenuTyp, IQuaneVelProjectNode> ptt = (ActionParameterResult2<QuaneVelEnumMenuTyp, IQuaneVelProjectNode>)state;
            AsyncResult<ReadOnlyCollection<QuaneVelMenuItem>> ar = (AsyncResult<ReadOnlyCollection<QuaneVelMenuItem>>)ptt.AsyncResult;
            Exception ex = null;
            try
            {
                IQuaneVelProjectNode node = ptt.Result2;

                // The entry is offered only for catalogue menus, only when the project has at
                // least one entry, and only when the node is absent or its catalogue object lists
                // at least one protocol. Before initialisation mPWProject is null, so this line
                // throws and the exception ends up on the async result.
                if ((ptt.Result1 == QuaneVelEnumMenuTyp.Catalog) && (mPWProject.Collection.Count > 0) && ((node == null) || ((node.CatalogueObject.SupportedProtocols != null) && (node.CatalogueObject.SupportedProtocols.Count > 0))))
                {
                    // A call without a node qualifies straight away and skips the child scan.
                    bool iscatwithdtm = (node == null);

                    // The first child that is a TemplateDTM node, or a SubCatalogue that itself
                    // has children, qualifies the node. Example: children [SubCatalogue with no
                    // children, TemplateDTM] fail on the first and qualify on the second, which
                    // ends the loop.
                    if ((node != null) && (node.Children != null))
                    {
                        for (int i = 0; i < node.Children.Count; i++)
                        {
                            var cnode = node.Children[i];
                            if (cnode.NodeTyp == QuaneVelEnumProjectNodeTyp.TemplateDTM)
                            {
                                iscatwithdtm = true;
                                break;
                            }

                            if ((cnode.NodeTyp == QuaneVelEnumProjectNodeTyp.SubCatalogue) && (cnode.Children != null) && (cnode.Children.Count > 0))
                            {
                                iscatwithdtm = true;
                                break;
                            }

                        }

                    }

                    if (iscatwithdtm)
                    {
                        mi = new List<QuaneVelMenuItem>();
                        mi.Add(new QuaneVelMenuItem(false, m_MenuCaption, false, true, null, null, QuaneVelEnumUserinterfaceType.ModalWindow, CUIPWUPDOWNLOADPLUGINLOAD));
                        // Kept for ActionStartApplication, which builds the Manager from this
                        // node.
                        mRootNode = node;
                    }
                }

            }
            catch (Exception Exception)
            {
                ex = Exception;
            }

            if (ex != null)
            {
                ar.SetAsCompleted(ex, false);
            }
            else
            {
                if (mi != null)
                {
                    ar.SetAsCompleted(mi.AsReadOnly(), false);
                }
                else
                {
                    // The cast picks the ReadOnlyCollection overload of SetAsCompleted, so the
                    // caller receives null rather than an empty list.
                    ar.SetAsCompleted((ReadOnlyCollection<QuaneVelMenuItem>)null, false);
                }
            }
            PWDebug.TraceOut();
        }

        public IAsyncResult BeginGetMenu(QuaneVelEnumMenuTyp typ,
                                         IQuaneVelProjectNode node,
                                         AsyncCallback callback,
                                         object state)
        {
            // ActionGetMenu reads the menu type back as Result1 and the node as Result2.
            return (AsyncResultFactory.StartAction(
                        new ActionParameterResult2<QuaneVelEnumMenuTyp, IQuaneVelProjectNode>(
                            (new AsyncResult<ReadOnlyCollection<QuaneVelMenuItem>>(callback, state)),
                            "",
                            typ, node),
                        new WaitCallback(ActionGetMenu)));


        }

        public ReadOnlyCollection<QuaneVelMenuItem> EndGetMenu(IAsyncResult asyncResult)
        {
            return (AsyncResultFactory.EndAction<ReadOnlyCollection<QuaneVelMenuItem>>(asyncResult));
        }

        /// <summary>
        /// Taken from the UI kernel during initialisation, exposed internally as PWBO and cleared
        /// on unload.
        /// </summary>
        private IQuaneVelKernel m_PWBO;


        /// <summary>
        /// Copies kernel, project, error handler and system information out of the given UI kernel
        /// and creates the language object from English settings (LCID 1033). Completes with true,
        /// or with the exception if any step throws.
        /// </summary>
        private void ActionInitialise(object state)
        {
            PWDebug.TraceIn();

            bool br = false;
            ActionParameterResult1<IQuaneVelUIKernel> ptt = (ActionParameterResult1<IQuaneVelUIKernel>)state;
            AsyncResult<bool> ar = (AsyncResult<bool>)ptt.AsyncResult;
            Exception ex = null;
            try
            {
                m_PWUIKernel = ptt.Result1;
                m_PWBO = m_PWUIKernel.QuaneVelKernel;
                mPWProject = m_PWBO.Project;
                mPWErrorHandler = m_PWBO.ErrorHandler;
                m_SystemInformation = m_PWUIKernel.SystemInformation;
                m_MainLanguage = new clsLanguage(m_SystemInformation, "PWUPDOWNLOADADDINLNG", "PWHLPENG.CHM", "ENG",
                                                 "English", 1033);
                // Published in static fields so code outside this class can reach the language
                // object and error handler without a reference to the add-in.
                GlobalVariables.MainLanguage = m_MainLanguage;
                GlobalVariables.PWErrorHandler = mPWErrorHandler;
                // Runs last; it catches its own exceptions and falls back to ABORT, so it cannot
                // make initialisation fail.
                GetErrorBehaviour();
                br = true;
            }
            catch (Exception Exception)
            {
                ex = Exception;
            }
            if (ex != null)
            {
                ar.SetAsCompleted(ex, false);
            }
            else
            {
                ar.SetAsCompleted(br, false);
            }
            PWDebug.TraceOut();
        }

        public IAsyncResult BeginInitialise(IQuaneVelUIKernel kernel, AsyncCallback callback, object state)
        {
            return (AsyncResultFactory.StartAction(
                        new ActionParameterResult1<IQuaneVelUIKernel>(
                            (new AsyncResult<bool>(callback, state)),
                            "",
                            kernel),
                        new WaitCallback(ActionInitialise)));
        }

        public bool EndInitialise(IAsyncResult asyncResult)
        {
            return (AsyncResultFactory.EndActionBool(asyncResult));
        }

        /// <summary>
        /// Returns 0 until initialisation has created the language object, and again after unload
        /// clears it.
        /// </summary>
        public int Language
        {
            get
            {
                int erg = 0;
                if (m_MainLanguage != null)
                {
                    erg = m_MainLanguage.SelectedLCID;
                }
                return erg;
            }

        }

        /// <summary>
        /// Switches the language object to the given LCID and reloads the menu caption, passing the
        /// built-in caption as the last argument. Before initialisation or after unload
        /// m_MainLanguage is null, so the call completes with an exception instead of true.
        /// </summary>
        private void ActionSetLanguage(object state)
        {
            PWDebug.TraceIn();

            bool br = false;
            ActionParameterResult1<int> ptt = (ActionParameterResult1<int>)state;
            AsyncResult<bool> ar = (AsyncResult<bool>)ptt.AsyncResult;
            Exception ex = null;
            try
            {
                m_MainLanguage.SetLanguageLcid(ptt.Result1, true);
                m_MenuCaption = m_MainLanguage.GetString("NodeFunction", "MenuCaption", CDEFMENUCAPTION);
                br = true;
            }
            catch (Exception Exception)
            {
                ex = Exception;
            }
            if (ex != null)
            {
                ar.SetAsCompleted(ex, false);
            }
            else
            {
                ar.SetAsCompleted(br, false);
            }
            PWDebug.TraceOut();
        }

        public IAsyncResult BeginSetLanguage(int languageid, AsyncCallback callback, object state)
        {
            return (AsyncResultFactory.StartAction(
                        new ActionParameterResult1<int>(
                            (new AsyncResult<bool>(callback, state)),
                            "",
                            languageid),
                        new WaitCallback(ActionSetLanguage)));
        }

        public bool EndSetLanguage(IAsyncResult asyncResult)
        {
            return (AsyncResultFactory.EndActionBool(asyncResult));
        }
        #endregion

        #region IQuaneVelAddinKernel Members
        /// <summary>
        /// Completes with an empty string for the modal dialog and for types it does not handle,
        /// and with the new window id for Popup.
        /// </summary>
        private void ActionStartApplication(object state)
        {
            PWDebug.TraceIn();

            ActionParameterResult2<QuaneVelEnumUserinterfaceType, string> ptt = (ActionParameterResult2<QuaneVelEnumUserinterfaceType, string>)state;
            AsyncResult<string> ar = (AsyncResult<string>)ptt.AsyncResult;
            QuaneVelEnumUserinterfaceType typ = ptt.Result1;
            string typinfo = ptt.Result2;

            Exception ex = null;
            string sRet = "";
            try
            {
                switch (typ)
                {
                    case QuaneVelEnumUserinterfaceType.ModalWindow:
                        // Any other type info is ignored, and the call still completes with an
                        // empty string.
                        if (typinfo == CUIPWUPDOWNLOADPLUGINLOAD)
                        {
                            // A new Manager is created for each dialog from the root node saved by
                            // the last GetMenu call; once ShowDialog returns, the form is disposed
                            // first, then the Manager.
                            using (mManager = new Manager(m_PWUIKernel, mPWProject, mRootNode))
                            using (MainForm frmMain = new MainForm(mManager, this))
                            {
                                frmMain.ShowDialog();
                            }
                            // Keeps the Manager property from returning a disposed object after
                            // the dialog has closed.
                            mManager = null;
                        }
                        break;
                    case QuaneVelEnumUserinterfaceType.Popup:

                        // The string from clsGuid.GetGuid identifies the window and is also
                        // returned to the caller as the result.
                        sRet = PWUtil5.clsGuid.GetGuid(false);
                        // The async result of BeginShowModalWindow is not kept and no callback is
                        // passed, so this action completes without waiting for the window.
                        m_PWUIKernel.BeginShowModalWindow(sRet, (IQuaneVelDescriptor)m_PWUIKernel, QuaneVelEnumUserinterfaceType.Popup, "", (EventHandler<PWID.EventArgs.QuaneVelEventWindowArgs>)null, null, null);
                        break;

                }
            }
            catch (Exception Exception)
            {
                ex = Exception;
            }
            if (ex != null)
            {
                ar.SetAsCompleted(ex, false);
            }
            else
            {
                ar.SetAsCompleted(sRet, false);
            }
            PWDebug.TraceOut();
        }
        /// <summary>
        /// The only Begin method that also passes m_PWUIKernel.GUIThreadInvoker to StartAction; its
        /// action shows a WinForms dialog. It dereferences m_PWUIKernel here, so it needs
        /// initialisation first.
        /// </summary>
        System.IAsyncResult PWID.Interfaces.IQuaneVelAddinKernel.BeginStartApplication(PWID.Enumerations.QuaneVelEnumUserinterfaceType typ,
                                                            string typinfo,
                                                            System.AsyncCallback callback,
                                                            object state)
        {
            return (AsyncResultFactory.StartAction(
                        new ActionParameterResult2<QuaneVelEnumUserinterfaceType, string>(
                            (new AsyncResult<string>(callback, state)),
                            "",
                            typ, typinfo),
                        new WaitCallback(ActionStartApplication), m_PWUIKernel.GUIThreadInvoker));
        }

        string PWID.Interfaces.IQuaneVelAddinKernel.EndStartApplication(System.IAsyncResult asyncResult)
        {
            return (AsyncResultFactory.EndAction<string>(asyncResult));
        }

        /// <summary>
        /// Returns no async result; EndTerminateApplication always answers false.
        /// </summary>
        public IAsyncResult BeginTerminateApplication(string refid, AsyncCallback callback, object state)
        {
            return (null);
        }

        public bool EndTerminateApplication(IAsyncResult asyncResult)
        {
            return (false);
        }
        #endregion

        #region IQuaneVelAddinKernel Members
        /// <summary>
        /// Drops the references set during initialisation, so Language returns 0 afterwards;
        /// project, error handler, root node and GlobalVariables keep their values.
        /// </summary>
        private void ActionUnload(object state)
        {
            PWDebug.TraceIn();

            bool br = false;
            ActionParameter ptt = (ActionParameter)state;
            AsyncResult<bool> ar = (AsyncResult<bool>)ptt.AsyncResult;
            Exception ex = null;
            try
            {
                m_SystemInformation = null;
                m_MainLanguage = null;
                m_PWUIKernel = null;
                m_PWBO = null;
                br = true;
            }
            catch (Exception Exception)
            {
                ex = Exception;
            }
            if (ex != null)
            {
                ar.SetAsCompleted(ex, false);
            }
            else
            {
                ar.SetAsCompleted(br, false);
            }
            PWDebug.TraceOut();
        }

        public IAsyncResult BeginUnload(AsyncCallback callback, object state)
        {
            return (AsyncResultFactory.StartAction(
                        new ActionParameter(
                            (new AsyncResult<bool>(callback, state)),
                            ""),
                        new WaitCallback(ActionUnload)));
        }

        public bool EndUnload(IAsyncResult asyncResult)
        {
            return (AsyncResultFactory.EndActionBool(asyncResult));
        }
        #endregion

        #region IQuaneVelControlInformation Members
        /// <summary>
        /// Only Popup yields an information object, a default-constructed one; every other type
        /// completes with null. The type info string is not read.
        /// </summary>
        private void ActionGetUserInterfaceInfo(object state)
        {
            PWDebug.TraceIn();

            ActionParameterResult2<QuaneVelEnumUserinterfaceType, string> ptt = (ActionParameterResult2<QuaneVelEnumUserinterfaceType, string>)state;
            AsyncResult<QuaneVelUserInterfaceInformation> ar = (AsyncResult<QuaneVelUserInterfaceInformation>)ptt.AsyncResult;
            Exception ex = null;
            QuaneVelUserInterfaceInformation returntyp = null;
            try
            {
                QuaneVelEnumUserinterfaceType typ = ptt.Result1;
                switch (typ)
                {

                    case QuaneVelEnumUserinterfaceType.Popup:
                        returntyp = new QuaneVelUserInterfaceInformation();
                        break;
                }

            }
            catch (Exception Exception)
            {
                ex = Exception;
            }
            if (ex != null)
            {
                ar.SetAsCompleted(ex, false);
            }
            else
            {
                ar.SetAsCompleted(returntyp, false);
            }
            PWDebug.TraceOut();
        }

        System.IAsyncResult PWID.Interfaces.IQuaneVelControlInformation.BeginGetUserInterfaceInfo(PWID.Enumerations.QuaneVelEnumUserinterfaceType typ,
                                                             string typinfo,
                                                             System.AsyncCallback callback,
                                                             object state)
        {
            return (AsyncResultFactory.StartAction(
                        new ActionParameterResult2<QuaneVelEnumUserinterfaceType, string>(
                            (new AsyncResult<QuaneVelUserInterfaceInformation>(callback, state)),
                            "",
                            typ, typinfo),
                        new WaitCallback(ActionGetUserInterfaceInfo)));
        }

        PWID.Classes.QuaneVelUserInterfaceInformation PWID.Interfaces.IQuaneVelControlInformation.EndGetUserInterfaceInfo(System.IAsyncResult asyncResult)
        {
            return (AsyncResultFactory.EndAction<QuaneVelUserInterfaceInformation>(asyncResult));
        }

        /// <summary>
        /// Maps the registry value to the global error behaviour. Exactly "CONTINUE" gives
        /// CONTINUE. "ABORT", any other text (including another letter case such as "continue"), an
        /// empty value, or any exception while reading all give ABORT.
        /// </summary>
        private void GetErrorBehaviour()
        {
            try
            {
                string errorBehaviourValue;
                // Reads under HKEY_LOCAL_MACHINE and passes "CONTINUE" as the last argument; the
                // key is disposed before the value is interpreted.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(GlobalConstants.CREG_QUANEVEL))
                {
                    // The lookup uses the same identifier as IQuaneVelDescriptor_id.
                    errorBehaviourValue = clsRegistry.GetRegValue(key, GlobalConstants.CPWADDIN, GlobalConstants.CCLASSUUID_AddinBase, "ErrorBehaviour", "CONTINUE").ToString();
                }
                if (!string.IsNullOrEmpty(errorBehaviourValue))
                {
                    switch (errorBehaviourValue)
                    {
                        case "CONTINUE":
                            GlobalVariables.ErrorBehaviour = ErrorBehaviourEnum.CONTINUE;
                            break;
                        case "ABORT":
                        default:
                            GlobalVariables.ErrorBehaviour = ErrorBehaviourEnum.ABORT;
                            break;
                    }
                }
                else
                {
                    GlobalVariables.ErrorBehaviour = ErrorBehaviourEnum.ABORT;
                }
            }
            catch (Exception)
            {
                GlobalVariables.ErrorBehaviour = ErrorBehaviourEnum.ABORT;
            }
        }
        #endregion

	}
}
