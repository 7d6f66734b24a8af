using System;
using System.ServiceModel;
using System.Threading;

namespace ChatApplication
{
    /// <summary>
    /// Hosts OnlineService and DataService at the endpoints that App.config names.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ServiceHost onlineHost = new ServiceHost(typeof(OnlineService));
            ServiceHost dataHost = new ServiceHost(typeof(DataService));
            onlineHost.Open();
            dataHost.Open();
            Console.WriteLine("ChatApplication is running.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
