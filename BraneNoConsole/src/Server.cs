/*
 * Stops the Windows service named "BraneNo" if it is running, then hosts a LoggerServerHandler in
 * this console process until Enter is pressed. Remoting is configured from a file between creating
 * the handler and starting it, and the handler is stopped afterwards.
 */
using LoggerPluginConnection;
using System;
using System.Net.Sockets;
using System.ServiceProcess;

public class Server
{
    public static void Main()
    {

        string l_curdir = System.IO.Directory.GetCurrentDirectory();
        Console.WriteLine("Waiting, current directory={0}...", l_curdir);
        ServiceController l_serviceController;
        l_serviceController = new ServiceController("BraneNo");
        try
        {

            Console.WriteLine("Service status: " + l_serviceController.Status.ToString());
            // A service already stopping counts as stopped, so Stop is not called on it again.
            bool l_serviceStopped = l_serviceController.Status == ServiceControllerStatus.Stopped ||
                                l_serviceController.Status == ServiceControllerStatus.StopPending;

            if (!l_serviceStopped)
            {
                Console.WriteLine("Stopping service, please start it again if need...");
                l_serviceController.Stop();
                // Has no timeout, so this blocks until the service reaches Stopped.
                l_serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                Console.WriteLine("Service was stopped");
            }
        }
        catch
        {
            Console.WriteLine("Service wasn't installed.");

        }
        
        LoggerServerHandler l_serverHandler = new LoggerServerHandler();


        System.Runtime.Remoting.RemotingConfiguration.Configure("BraneNoConsole.exe.config");



        try
        {
            l_serverHandler.pubStartServer();
            Console.ReadLine(); ;
        }
        catch (Exception e){
            Console.WriteLine("Some exception!!! " + e.Message);
        }
        // Also runs after a failed start, because the exception above is caught and only printed.
        l_serverHandler.pubStopServer();


    }

    }
