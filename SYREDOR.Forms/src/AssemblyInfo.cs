using System.Reflection;
using System.Resources;

using System.Windows.Forms;
[assembly: System.Reflection.AssemblyCompany("")]
[assembly: System.Reflection.AssemblyConfiguration("Retail")]
[assembly: System.Reflection.AssemblyDescription("")]
[assembly: System.Reflection.AssemblyFileVersion("1.0.0.0")]
[assembly: System.Reflection.AssemblyProduct("Forms")]
[assembly: System.Reflection.AssemblyTitle("Forms")]
[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]
