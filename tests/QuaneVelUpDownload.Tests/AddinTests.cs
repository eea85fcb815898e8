/*
 * Drives AddinBase through its Begin/End call pairs the way the host does, on a TestProject that
 * writes a project file, captures console output and initialises the add-in. The ErrorBehaviour
 * setting is checked through an upload run that hits an unreachable device. The language is
 * checked through the menu caption, and the menu entry is checked against several catalogue
 * shapes. StartApplication is checked by letting a timer close the modal window that would
 * otherwise block the call.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using PWID.Classes;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUpDownload;
using PWUpDownload.BusinessObjects;
using PWUpDownload.GUI;
using Xunit;

namespace QuaneVelUpDownload.Tests
{
    /// <summary>
    /// The host's calls on AddinBase.
    /// </summary>
    public class AddinTests
    {
        #region Methods
        /// <summary>
        /// Each IAsyncResult goes straight into its End call, so the call completes here. A null
        /// menu means no entry is offered; otherwise Single throws unless the menu holds exactly
        /// one item.
        /// </summary>
        private static QuaneVelMenuItem GetMenu(TestProject p, IQuaneVelProjectNode node)
        {
            ReadOnlyCollection<QuaneVelMenuItem> menu = p.Addin.EndGetMenu(p.Addin.BeginGetMenu(QuaneVelEnumMenuTyp.Catalog, node, null, null));
            return (menu == null) ? null : menu.Single();
        }

        /// <summary>
        /// Initialise reads ErrorBehaviour: only the exact text CONTINUE, or no value, lets a run
        /// go on past a failing device; the host's message box is then suppressed.
        /// </summary>
        [Theory]
        [InlineData("CONTINUE", true)]
        [InlineData(null, true)]
        [InlineData("ABORT", false)]
        [InlineData("continue", false)]
        public void InitialiseReadsErrorBehaviour(string errorBehaviour, bool runGoesOn)
        {
            using (TestProject p = new TestProject(TestProject.CDEVICES, errorBehaviour))
            using (Manager manager = p.NewManager())
            {
                // The tree orders devices by name, so Level (D3, unreachable) fails before
                // Pressure (D1) is reached. D1 then runs only if the error behaviour lets the run
                // go on.
                TestProject.Select(manager, "D3", "D1");
                TestProject.RunAndWait(manager, manager.Functions.UploadNF);

                Assert.Equal(NodeState.ERROR, TestProject.Find(manager.RootNode, "D3").NodeState);
                Assert.Contains("Host error log: Upload Nodefunction failed on DTM: Level", p.Output);
                // When the run stops, D1 stays INACTIVE and keeps its project data "prj". When the
                // run goes on, the upload copies the device data "dev" into it.
                Assert.Equal(runGoesOn ? NodeState.SUCCESS : NodeState.INACTIVE, TestProject.Find(manager.RootNode, "D1").NodeState);
                Assert.Equal(runGoesOn ? "dev" : "prj", p.Node("D1").ProjectData);
                // The host's message box shows the failure only when the run does not go on, which
                // is the opposite of runGoesOn.
                Assert.Equal(!runGoesOn, p.Output.Contains("Host message box: Level"));
            }
        }

        [Fact]
        public void SetLanguageReadsTheLanguageFile()
        {
            using (TestProject p = new TestProject(TestProject.CDEVICES))
            {
                // 1031 is the German locale id, and the caption comes out in German. 1036 is the
                // French locale id and yields the same caption as an add-in whose language was
                // never set.
                Assert.True(p.Addin.EndSetLanguage(p.Addin.BeginSetLanguage(1031, null, null)));
                Assert.Equal(1031, p.Addin.Language);
                Assert.Equal("Up-/Download-Verwaltung", GetMenu(p, null).Caption);

                p.Addin.EndSetLanguage(p.Addin.BeginSetLanguage(1036, null, null));
                Assert.Equal("Up-/Download-Manager", GetMenu(p, null).Caption);
            }
            // This add-in was never initialised, and SetLanguage on it throws
            // NullReferenceException.
            AddinBase addin = new AddinBase();
            Assert.Throws<NullReferenceException>(() => addin.EndSetLanguage(addin.BeginSetLanguage(1031, null, null)));
        }

        [Fact]
        public void GetMenuOffersTheEntryForACatalogueWithDtms()
        {
            // The format placeholder {0} receives the host delay. C1 has a TemplateDTM directly
            // and C2 has one inside a subcatalogue. C3 has only an empty subcatalogue, and C4 has
            // a DTM but no supported protocols.
            const string catalogue =
                "<Project delay='{0}'>" +
                "<Node id='C1' supported='HART'><Node type='TemplateDTM' id='T' /></Node>" +
                "<Node id='C2' supported='HART'><Node type='SubCatalogue' id='S1'><Node type='TemplateDTM' id='T2' /></Node></Node>" +
                "<Node id='C3' supported='HART'><Node type='SubCatalogue' id='S2' /></Node>" +
                "<Node id='C4'><Node type='TemplateDTM' id='T4' /></Node>" +
                "</Project>";
            using (TestProject p = new TestProject(catalogue))
            {
                QuaneVelMenuItem item = GetMenu(p, null);
                Assert.Equal("Up-/Download-Manager", item.Caption);
                Assert.Equal(QuaneVelEnumUserinterfaceType.ModalWindow, item.WindowType);
                Assert.NotNull(GetMenu(p, p.Node("C1")));
                Assert.NotNull(GetMenu(p, p.Node("C2")));
                // Neither a catalogue holding no DTM (C3) nor one declaring no supported protocol
                // (C4) gets an entry.
                Assert.Null(GetMenu(p, p.Node("C3")));
                Assert.Null(GetMenu(p, p.Node("C4")));
            }
            // A project with no catalogue offers no entry even at the top level.
            using (TestProject p = new TestProject("<Project />"))
            {
                Assert.Null(GetMenu(p, null));
            }
        }

        [Fact]
        public void StartApplicationOpensTheWindowOverAManager()
        {
            using (TestProject p = new TestProject(TestProject.CDEVICES))
            using (Timer timer = new Timer())
            {
                IQuaneVelAddinKernel addin = p.Addin;
                QuaneVelMenuItem item = GetMenu(p, null);
                Manager shownOver = null;
                // EndStartApplication blocks while the modal window is open. The timer ticks on
                // this thread every 100 ms, records the Manager the window was shown over, and
                // closes the window.
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    foreach (Form form in Application.OpenForms.OfType<MainForm>().ToList())
                    {
                        shownOver = p.Addin.Manager;
                        form.Close();
                    }
                };
                timer.Start();

                // A modal window yields an empty string. After it closes, the add-in's Manager is
                // null again.
                Assert.Equal("", addin.EndStartApplication(addin.BeginStartApplication(item.WindowType, item.TypInfo, null, null)));
                Assert.NotNull(shownOver);
                Assert.Null(p.Addin.Manager);

                // A Popup yields an id, and that id is the only one among the kernel's shown
                // windows.
                string id = addin.EndStartApplication(addin.BeginStartApplication(QuaneVelEnumUserinterfaceType.Popup, "", null, null));
                Assert.Equal(new[] { id }, p.Kernel.ShownWindows);

                IQuaneVelControlInformation info = p.Addin;
                // User interface info exists for Popup but is null for ModalWindow.
                Assert.NotNull(info.EndGetUserInterfaceInfo(info.BeginGetUserInterfaceInfo(QuaneVelEnumUserinterfaceType.Popup, "", null, null)));
                Assert.Null(info.EndGetUserInterfaceInfo(info.BeginGetUserInterfaceInfo(QuaneVelEnumUserinterfaceType.ModalWindow, "", null, null)));

                // Unload succeeds and resets Language to 0.
                Assert.True(addin.EndUnload(addin.BeginUnload(null, null)));
                Assert.Equal(0, p.Addin.Language);
            }
        }
        #endregion
    }
}
