/*
 * Watches local clock changes through WMI and prints a greeting on a new thread once the time
 * reads 10:47:10, while Main waits for Enter.
 */
using System;
using System.Management;
using System.Threading;


namespace Watcher
{
    class Program
    {
        private class EventReceiver
        {
            public void OnEventArrived(object sender, EventArrivedEventArgs e)
            {
                
                
                    // The print runs on its own thread, so the WMI callback returns without
                    // waiting for it.
                    new Thread(PrintGreeting).Start();
                    }

             public   void PrintGreeting()
    {
        System.Console.WriteLine("Hello World!!!");
    }
       

        }

        static void Main(string[] args)
        {

            EventReceiver receiver = new EventReceiver();
            ManagementEventWatcher watcher = GetWatcher(receiver.OnEventArrived);
            watcher.Start();
            // Without this wait, Main would return and the process would exit before any event
            // arrived.
            Console.ReadLine();
        }

        static ManagementEventWatcher GetWatcher(EventArrivedEventHandler handler)
        {

            // WMI checks for modifications every second.
            var wqlEventQuery = new WqlEventQuery("__InstanceModificationEvent", new TimeSpan(0, 0, 1), "TargetInstance isa 'Win32_LocalTime' AND TargetInstance.Hour=10 AND TargetInstance.Minute=47 AND TargetInstance.Second=10");
            ManagementEventWatcher watcher = new ManagementEventWatcher(wqlEventQuery);
            watcher.EventArrived += handler;
            return watcher;
        }
    }
}
