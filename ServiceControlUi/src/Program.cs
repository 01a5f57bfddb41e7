using System;
using System.ServiceProcess;
using Intel.Ixterix.Common;

namespace Intel.Ixterix.ServiceControlUi
{
    /// <summary>
    /// The service launcher that IxterixServiceStatus.StartService runs with administrator rights:
    /// it starts the Ixterix service unless it already runs.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                using (ServiceController controller = new ServiceController(new IxterixServiceStatus().ServiceName))
                {
                    if (controller.Status != ServiceControllerStatus.Running)
                    {
                        controller.Start();
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            return 1;
        }
    }
}
