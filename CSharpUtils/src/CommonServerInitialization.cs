/*
 * Points the working directory at the entry assembly's folder, then loads remoting settings from
 * its .config file, retrying failures with growing pauses.
 */
using System;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Reflection;
using System.IO;
using System.Threading;

namespace CSharpUtils
{
    public class CommonServerInitialization
    {
        public static void ConfigureWorkingDirectoryAndRemoting()
        {
            string assemblyPath = Assembly.GetEntryAssembly().Location;
            string currentDir = Path.GetDirectoryName(assemblyPath);
            Directory.SetCurrentDirectory(currentDir);

            int retries = 0;
            // At most 10 attempts; if all fail, the loop ends without throwing and remoting stays
            // unconfigured.
            while (retries < 10)
            {
                try
                {
                    RemotingConfiguration.Configure(assemblyPath + ".config");
                }
                catch (SystemException e)
                {
                    Trace.WriteLine(assemblyPath + ".config: " + e.ToString());
                    // hang around for a little while then retry.
                    Thread.Sleep(retries * 1000);
                    retries++;
                    continue;
                }
                break;
            }

        }
    }
}
