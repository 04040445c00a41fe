using System;
using System.Reflection;
using BelbeRio;
using ZwSoft.ZwCAD.ApplicationServices;

namespace BelbeRio.Example
{
    /// <summary>
    /// Plays the CAD host's part: opens a drawing in the host stand-in, loads the plug-in, then runs
    /// the commands named on standard input, one a line, and prints what each returns.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Application.DocumentManager.Add("Drawing1.dwg");
            new PlugInApplication().Initialize();
            Commands.InitPaletteRector();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string name = line.Trim();
                if (name.Length == 0)
                {
                    continue;
                }
                MethodInfo command = typeof(Commands).GetMethod(name, BindingFlags.Public | BindingFlags.Static);
                if (command == null)
                {
                    Console.WriteLine("Unknown command: " + name);
                    continue;
                }
                try
                {
                    object result = command.Invoke(null, null);
                    if (command.ReturnType != typeof(void))
                    {
                        // The editor's messages end without a line break, as on the host's command line.
                        Console.WriteLine(Environment.NewLine + (result ?? "null"));
                    }
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine(name + " failed: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
                }
            }
        }
    }
}
