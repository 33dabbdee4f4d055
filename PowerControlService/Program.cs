/*
 * Process entry point. It hands a single PowerControlSVC to the Service Control Manager, which
 * then calls its OnStart and OnStop.
 */
using System.ServiceProcess;
using System.Xml.Serialization;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
namespace PowerControlService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[] 
			{ 
				new PowerControlSVC() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
