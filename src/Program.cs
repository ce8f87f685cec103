/*
 * Starts the Windows Forms application with Form1 after hooking assembly resolution. Referenced
 * libraries the runtime cannot find on its own are then loaded from resources embedded in this
 * executable.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace cinema_series3_upgrade
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Attached before Form1 is created, so lookups caused by building the form already
            // reach the handler.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;


            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }

        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                String resourceName = new AssemblyName(args.Name).Name + ".dll";
                String[] resourceNames = assembly.GetManifestResourceNames();
                var resource = Array.Find(resourceNames, element => element.EndsWith(resourceName));
                if (resource != null)
                {
                    using (Stream stream = assembly.GetManifestResourceStream(resource))
                    {
                        Byte[] assemblyData = new Byte[stream.Length];
                        stream.Read(assemblyData, 0, assemblyData.Length);
                        return Assembly.Load(assemblyData);
                    }
                }
                else
                    return null;
            }
            catch (Exception)
            {
                // Returning null lets the runtime report the load failure in its usual way.
                return null;
            }
        }
    }
}
