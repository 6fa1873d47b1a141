// Stand-in for the application server: hosts AppServerService on net.tcp://localhost:<port>/,
// the port from the first argument, until Enter is pressed or the process is killed.
using System;
using System.ServiceModel;
using System.Threading;
using KNmEparcBD.ServiceReference;

namespace AppServer
{
    class Program
    {
        static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/");
            host.Open();
            Console.WriteLine("AppServer escuchando en el puerto " + args[0]);

            // Without a console (started in the background) it runs until it is killed.
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            host.Close();
        }
    }
}
