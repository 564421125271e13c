using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;

namespace SYREDOR.Framework
{
    [RunInstaller(true)]
    public class UniconInstaller : System.Configuration.Install.Installer
    {
        const string keyName = @"Software\SYREDOR\Unicon";

        /// <summary>
        /// Remove installed component
        /// </summary>
        /// <param name="savedState">saved installer  state</param>
        public override void Uninstall(IDictionary savedState)
        {
            string directory = Path.GetDirectoryName(Context.Parameters["ARGS"]);
            string projectDirectory = directory + "/Projects";

            if (!string.IsNullOrEmpty(directory))
            {
                //Remove cache
                string cache = Path.Combine(directory, "cache.xml");
                if (File.Exists(cache)) File.Delete(cache);
                //remove settings
                string settings = Path.Combine(directory, "UniconSettings.ini");
                if (File.Exists(settings)) File.Delete(settings);
            }

            if (!string.IsNullOrEmpty(directory) && Directory.Exists(projectDirectory))
            {
                string[] projects = Directory.GetFiles(projectDirectory);
                if (projects.Length != 0)
                {
                    string files = "Delete project files \n";
                    for (int i = 0; i < projects.Length; i++ )
                    {
                        files = files + projects[i];
                        files = files + (i == projects.Length - 1 ? "?" : "\n");
                    } 
                    //remove projects
                    if (DialogResult.Yes == MessageBox.Show(files, "", MessageBoxButtons.YesNo))
                    {
                        for (int i = 0; i < projects.Length; i++) File.Delete(projects[i]);
                    }
                }
            }
            
            //Выполняем удаление заданного софта
            base.Uninstall(savedState);
        }

        /// <summary>
        /// Before installation
        /// </summary>
        /// <param name="savedState">saved installer state</param>
        protected override void OnBeforeInstall(IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);
            RegistryKey main = Registry.CurrentUser.OpenSubKey(keyName, true);
            string code = Context.Parameters["Code"];
            bool desktop = "1" == Context.Parameters["DESKTOP"];
            bool menu = "1" == Context.Parameters["MENU"];
            if (!desktop && !string.IsNullOrEmpty(code))
            {
                RemoveDesktopShortcuts(code);
            }
            if (!menu)
            {
                string startMenuDir = System.Environment.GetFolderPath(Environment.SpecialFolder.Programs);
                if (Directory.Exists(startMenuDir + @"/TelriRel"))
                {
                    Directory.Delete(startMenuDir + @"/TelriRel", true);
                }
            }
            if (null != main)
            {
                string[] installs = main.GetSubKeyNames();                
                if (installs.Length != 0)
                {
                    foreach (string install in installs)
                    {
                        if (install != code)
                        {
                            if (DialogResult.Yes == MessageBox.Show("Delete previos version ?", "", MessageBoxButtons.YesNo))
                            {
                                string temp = Environment.GetEnvironmentVariable("TEMP", EnvironmentVariableTarget.User);
                                string batname = "Unicon_" + DateTime.Now.ToFileTime().ToString() + ".bat";
                                TextWriter writer = new StreamWriter(temp + @"/" + batname);
                                string product = install.Replace("\"", "").Replace("%", "");
                                writer.WriteLine("Msiexec /x \"" + product + "\" /quiet");                                
                                writer.Close();
                                System.Diagnostics.Process.Start(temp + @"//" + batname);
                                main.DeleteSubKey(install);
                            }
                        }
                    }
                }
                main.CreateSubKey(code);
            }
            else Registry.CurrentUser.CreateSubKey(keyName).CreateSubKey(Context.Parameters["Code"]);
        }

        private static void RemoveDesktopShortcuts(string code)
        {
            string desktop = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string[] links = Directory.GetFiles(desktop);
            for (int i = 0; i < links.Length; i++)
            {
                TextReader reader = new StreamReader(links[i]);
                bool found = reader.ReadToEnd().Contains(code);
                reader.Close();
                if (found)
                {
                    File.Delete(links[i]);
                }
            }
        }
    }
}
