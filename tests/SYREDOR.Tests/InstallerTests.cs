using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using SYREDOR.Framework;
using Xunit;

namespace SYREDOR.Tests
{
    /// <summary>The installer class (UniconInstaller) run as its host runs it: the host's parameters (ARGS, Code,
    /// DESKTOP, MENU) in its Context, then OnBeforeInstall (install) or Uninstall (/u). Mono's installutil.exe cannot pass them
    /// (it sets no Context, takes no /name=value and never calls Uninstall), so the test is the host here. The desktop is a
    /// scratch folder (XDG_DESKTOP_DIR); the registry is Mono's file-backed one, where the installer's own key is cleared
    /// before and after. Product codes hold no letters: Mono's registry gives key names back in lower case.</summary>
    public class InstallerTests : IDisposable
    {
        private const string KeyName = @"Software\SYREDOR\Unicon";
        private const string OldCode = "{00000000-0000-0000-0000-000000000001}";
        private const string NewCode = "{00000000-0000-0000-0000-000000000002}";
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "syredor-inst-" + Guid.NewGuid().ToString("N"));
        private readonly string _oldDesktop = Environment.GetEnvironmentVariable("XDG_DESKTOP_DIR");
        private readonly List<Form> _answered = new List<Form>();

        public InstallerTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "Desktop"));
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", Path.Combine(_dir, "Desktop"));
            Registry.CurrentUser.DeleteSubKeyTree(KeyName, false);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", _oldDesktop);
            Registry.CurrentUser.DeleteSubKeyTree(KeyName, false);
            Directory.Delete(_dir, true);
        }

        /// <summary>Runs one installer step as the host does, giving <paramref name="answer"/> to each question box.</summary>
        private void Run(bool install, DialogResult answer, params string[] parameters)
        {
            var installer = new UniconInstaller { Context = new InstallContext() };
            for (int i = 0; i < parameters.Length; i += 2) installer.Context.Parameters[parameters[i]] = parameters[i + 1];
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm" && !_answered.Contains(f));
                if (box == null) return;
                _answered.Add(box);
                box.DialogResult = answer;
            };
            timer.Start();
            try
            {
                if (!install) installer.Uninstall(new Hashtable());
                else typeof(Installer).GetMethod("OnBeforeInstall", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { new Hashtable() });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            finally
            {
                timer.Dispose();
            }
        }

        [Fact]
        public void InstallRemovesShortcutsAndMenuFolderRecordsCodeAndUninstallsOlderVersionOnceAnswered()
        {
            string desktop = Path.Combine(_dir, "Desktop");
            File.WriteAllText(Path.Combine(desktop, "SYREDOR.lnk"), "msiexec /i " + OldCode);
            File.WriteAllText(Path.Combine(desktop, "notes.txt"), "other");
            string menu = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + @"/TelriRel"; // "/TelriRel" under Mono
            Directory.CreateDirectory(menu);
            Run(true, DialogResult.Yes, "Code", OldCode, "DESKTOP", "0", "MENU", "0");
            Assert.Equal(new[] { "notes.txt" }, Directory.GetFiles(desktop).Select(Path.GetFileName));
            Assert.False(Directory.Exists(menu));
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(KeyName + @"\" + OldCode));
            Assert.Empty(_answered);

            // The next version finds the older code and, told yes, writes a .bat running Windows Installer and starts it. The
            // user's TEMP is unknown to Mono (the .bat lands in "/"), and Mono cannot start a .bat, so the run may stop there.
            string temp = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User) + "/";
            string[] before = Directory.GetFiles(temp, "Unicon_*.bat");
            Exception error = Record.Exception(() => Run(true, DialogResult.Yes, "Code", NewCode, "DESKTOP", "1", "MENU", "1"));
            string[] bats = Directory.GetFiles(temp, "Unicon_*.bat").Except(before).ToArray();
            string text = bats.Length == 1 ? File.ReadAllText(bats[0]).Trim() : null;
            foreach (string bat in bats) File.Delete(bat);
            Assert.Single(_answered);
            Assert.Equal("Msiexec /x \"" + OldCode + "\" /quiet", text);
            Assert.True(error == null || error is Win32Exception, error?.ToString());
        }

        [Fact]
        public void UninstallDeletesCacheAndSettingsAndEmptiesProjectsOnceAnswered()
        {
            string app = Path.Combine(_dir, "App"), projects = Path.Combine(app, "Projects");
            Directory.CreateDirectory(projects);
            // UniconSettings.ini: the file ProjectLoader.SaveSettings writes in the program folder.
            foreach (string file in new[] { "cache.xml", "UniconSettings.ini", "SYREDORFramework.exe", "Projects/one.xml", "Projects/two.xml" })
                File.WriteAllText(Path.Combine(app, file), "");
            Run(false, DialogResult.Yes, "ARGS", Path.Combine(app, "SYREDORFramework.exe"));
            Assert.Single(_answered);
            Assert.Equal(new[] { "SYREDORFramework.exe" }, Directory.GetFiles(app).Select(Path.GetFileName));
            Assert.Empty(Directory.GetFiles(projects));
        }

        /// <summary>An empty Code is found in every file's text, so it must not pick desktop files; without ARGS there is no
        /// install folder, so no "/Projects" folder at the drive root is offered for deletion.</summary>
        [Fact]
        public void EmptyCodeOrMissingArgsLeavesOtherFilesAlone()
        {
            string shortcut = Path.Combine(_dir, "Desktop", "other.lnk");
            File.WriteAllText(shortcut, "other");
            Run(true, DialogResult.No, "Code", "", "DESKTOP", "0", "MENU", "1");
            Assert.True(File.Exists(shortcut));

            bool made = !Directory.Exists("/Projects");
            string project = "/Projects/syredor-test-" + Guid.NewGuid().ToString("N") + ".xml";
            Directory.CreateDirectory("/Projects");
            File.WriteAllText(project, "");
            try
            {
                Run(false, DialogResult.No);
                Assert.Empty(_answered);
            }
            finally
            {
                File.Delete(project);
                if (made) Directory.Delete("/Projects");
            }
        }
    }
}
