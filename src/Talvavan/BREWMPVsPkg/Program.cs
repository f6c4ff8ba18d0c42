using System;
using START.Project.Desktop;

namespace Talvavan.BREWMPVsPkg
{
    /// <summary>
    /// The command line start
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Imports the source folders named by the arguments
        /// </summary>
        /// <param name="args"></param>
        /// <returns>0 on success, 1 on an error</returns>
        internal static int Main(string[] args)
        {
            CommandLineShim shim = null;
            try
            {
                shim = new CommandLineShim(new CommandArguments(args));
                shim.Import();
                shim.Cleanup(false);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                if (shim != null)
                {
                    shim.Cleanup(true);
                }
                return 1;
            }
        }
    }
}
