// Stand-in for the installer host (installutil.exe, which Windows Installer runs): Mono's own installutil gives an
// installer no context, takes no /name=value parameters and never calls Uninstall. This one runs every
// [RunInstaller(true)] class of an assembly as the host does:
//   mono InstallUtil.exe [/u] [/Name=Value ...] <assembly>
// Install: OnBeforeInstall, Install, OnAfterInstall, then Commit, the order .NET's Installer.Install keeps (Mono's
// Installer.Install runs none of them); /u: Uninstall. The parameters reach the installer's Context.Parameters.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

namespace InstallUtil
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            bool uninstall = args.Contains("/u");
            string path = Path.GetFullPath(args.Last(a => !a.StartsWith("/") || File.Exists(a)));
            var context = new InstallContext();
            foreach (string[] pair in args.Where(a => a.StartsWith("/") && a.Contains("=")).Select(a => a.Substring(1).Split(new[] { '=' }, 2)))
                context.Parameters[pair[0]] = pair[1];
            foreach (Type type in Assembly.LoadFrom(path).GetTypes()
                .Where(t => t.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller == true))
            {
                var installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                var state = new Hashtable();
                try
                {
                    if (uninstall)
                    {
                        installer.Uninstall(null);
                    }
                    else
                    {
                        Step(installer, "OnBeforeInstall", state);
                        installer.Install(state);
                        Step(installer, "OnAfterInstall", state);
                        installer.Commit(state);
                    }
                    Console.WriteLine("{0}: {1} done", type.FullName, uninstall ? "uninstall" : "install");
                }
                catch (Exception e)
                {
                    Console.WriteLine("{0}: {1} failed: {2}", type.FullName, uninstall ? "uninstall" : "install", e.GetBaseException().Message);
                    return 1;
                }
            }
            return 0;
        }

        private static void Step(Installer installer, string name, IDictionary state) =>
            typeof(Installer).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { state });
    }
}
