// Stand-in for the host application (it is not rebuilt): loads the add-in and calls it on its GUI
// thread as the host does.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using PWID.Classes;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUpDownload;

namespace QuaneVelHost
{
    /// <summary>
    /// QuaneVelHost.exe [project file] [LCID] [node id]
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string projectFile = (args.Length > 0) ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleProject.xml");
            int lcid = (args.Length > 1) ? int.Parse(args[1]) : 1033;
            Application.EnableVisualStyles();
            using (Control invoker = new Control())
            {
                // The handle made here ties the invoker to this thread, the host's GUI thread.
                invoker.CreateControl();
                HostKernel kernel = new HostKernel(projectFile, invoker);
                IQuaneVelAddinKernel addin = new AddinBase();
                addin.EndInitialise(addin.BeginInitialise(kernel, null, null));
                addin.EndSetLanguage(addin.BeginSetLanguage(lcid, null, null));
                HostNode node = (args.Length > 2) ? kernel.Project.Find(args[2]) : null;
                ReadOnlyCollection<QuaneVelMenuItem> menu = addin.EndGetMenu(addin.BeginGetMenu(QuaneVelEnumMenuTyp.Catalog, node, null, null));
                if (menu == null)
                {
                    Console.WriteLine("Host: the add-in offers no menu entry.");
                }
                else
                {
                    Console.WriteLine("Host: menu entry offered: " + menu[0].Caption);
                    addin.EndStartApplication(addin.BeginStartApplication(menu[0].WindowType, menu[0].TypInfo, null, null));
                }
                addin.EndUnload(addin.BeginUnload(null, null));
                kernel.Project.Save();
            }
            return 0;
        }
    }
}
