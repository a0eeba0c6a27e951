// Stand-in for WMI (System.Management), which is Windows only: just the members Watcher.exe calls.
// It evaluates a Win32_LocalTime query's TargetInstance.<Property>=<number> terms against the
// local clock, polling at the query's interval, and raises EventArrived once for each second that
// matches every term.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    public class WqlEventQuery
    {
        internal readonly TimeSpan WithinInterval;
        internal readonly string Condition;

        public WqlEventQuery(string eventClassName, TimeSpan withinInterval, string condition)
        {
            WithinInterval = withinInterval;
            Condition = condition;
        }
    }

    public class EventArrivedEventArgs : EventArgs
    {
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher
    {
        private readonly WqlEventQuery query;

        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(WqlEventQuery query)
        {
            this.query = query;
        }

        public void Start()
        {
            var terms = new List<KeyValuePair<string, int>>();
            foreach (Match m in Regex.Matches(query.Condition, @"TargetInstance\.(\w+)\s*=\s*(\d+)"))
                terms.Add(new KeyValuePair<string, int>(m.Groups[1].Value, int.Parse(m.Groups[2].Value)));
            new Thread(() => Poll(terms)) { IsBackground = true }.Start();
        }

        private void Poll(List<KeyValuePair<string, int>> terms)
        {
            DateTime last = Second(DateTime.Now);
            while (true)
            {
                Thread.Sleep(query.WithinInterval);
                DateTime now = Second(DateTime.Now);
                // Every second since the last poll is looked at, so none is skipped or seen twice.
                for (DateTime t = last.AddSeconds(1); t <= now; t = t.AddSeconds(1))
                    if (terms.TrueForAll(term => Convert.ToInt32(typeof(DateTime).GetProperty(term.Key).GetValue(t)) == term.Value))
                        EventArrived?.Invoke(this, new EventArrivedEventArgs());
                if (now > last)
                    last = now;
            }
        }

        private static DateTime Second(DateTime t)
        {
            return new DateTime(t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
        }
    }
}
