/*
 * Stops the "TorraNix" Windows service if it is running, loads .NET Remoting settings from
 * DrareTix.exe.config, then runs a RemotePurgeServer between pubStart and pubStop until a console
 * line is read.
 */
using System;

using System.IO;
using System.ServiceProcess;

using PurgePluginConnection;

class Server
{
    static void Main(string[] args)
    {
        String curDir = Directory.GetCurrentDirectory();

        Console.WriteLine("Waiting, curent directory={0}...", curDir);

            
        ServiceController oServiceController = new ServiceController("TorraNix");
        PurgePluginConnection.RemotePurgeServer oRPServer;
       
        try
        {
            Console.WriteLine("Service status: " + oServiceController.Status.ToString());
            // A service already stopping counts as stopped, so Stop is not called on it.
            bool bSvcStopped = (oServiceController.Status == ServiceControllerStatus.Stopped) ||
                                (oServiceController.Status == ServiceControllerStatus.StopPending);
            
            if (!bSvcStopped)
            {
                Console.WriteLine("Stopping service, please start it again if need...");
                oServiceController.Stop();
                // Waits with no timeout, so startup blocks until the service reports Stopped.
                oServiceController.WaitForStatus(ServiceControllerStatus.Stopped);
                Console.WriteLine("Service was stopped");
            }
        }
        catch
        {
            // Any exception from querying, stopping or waiting lands here, not only a missing
            // service, and startup continues.
            Console.WriteLine("Service wasn't installed.");
        }

        oRPServer = new PurgePluginConnection.RemotePurgeServer();
        // The relative file name resolves against the current directory printed above.
        System.Runtime.Remoting.RemotingConfiguration.Configure("DrareTix.exe.config");

        oRPServer.pubStart();

        // pubStop runs once Enter is pressed or input ends.
        Console.ReadLine();

        oRPServer.pubStop();
    }
}
