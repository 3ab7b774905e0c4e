namespace SPCLib.Example
{
    using System;
    using SPCLib.Stubs;

    /// <summary>
    /// Hosts the control as a program would: a handler on SPCEvent prints each event, and each
    /// line of standard input, "msg wparm lparm val txt", has the control raise one.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            SPCPlotControl control = new SPCPlotControl();
            _DISPCPlotEvents_Event events = control.Events;
            _DISPCPlotEvents_SPCEventEventHandler handler = (msg, wparm, lparm, val, txt) =>
                Console.WriteLine("SPCEvent msg={0} wparm={1} lparm={2} val={3} txt={4}", msg, wparm, lparm, val, txt);
            events.SPCEvent += handler;
            string line;
            while (((line = Console.ReadLine()) != null))
            {
                string[] fields = line.Trim().Split(new char[] { ' ' }, 5);
                if ((fields.Length >= 4))
                {
                    control.Raise(int.Parse(fields[0]), int.Parse(fields[1]), int.Parse(fields[2]), int.Parse(fields[3]), (fields.Length == 5) ? fields[4] : string.Empty);
                }
            }
            events.SPCEvent -= handler;
            Console.WriteLine("connections={0} references={1}", control.Connections, control.References);
        }
    }
}
