// Stand-in for the SPC plot control, the COM (ActiveX) control of the SPCLib type library, which
// can't run here. It holds one connection point for _DISPCPlotEvents, a COM object made from a
// vtable of delegates, and raises SPCEvent on the sinks advised to it.
namespace SPCLib.Stubs
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    public sealed class SPCPlotControl : System.Runtime.InteropServices.ComTypes.IConnectionPointContainer
    {
        private const int E_NOTIMPL = unchecked((int)0x80004001);

        private const int E_NOINTERFACE = unchecked((int)0x80004002);

        private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

        private static readonly Guid IUnknownIid = new Guid("00000000-0000-0000-C000-000000000046");

        private readonly Dictionary<int, IntPtr> sinks = new Dictionary<int, IntPtr>();

        // Kept alive for as long as the vtable points at them.
        private readonly Slot[] slots;

        private readonly IntPtr connectionPoint;

        private int lastCookie;

        public SPCPlotControl()
        {
            Slot notImplemented = (self, a, b) => E_NOTIMPL;
            // IUnknown's QueryInterface, AddRef and Release, then IConnectionPoint's
            // GetConnectionInterface, GetConnectionPointContainer, Advise, Unadvise and EnumConnections.
            this.slots = new Slot[] { this.QueryInterface, (self, a, b) => ++this.References, (self, a, b) => --this.References,
                notImplemented, notImplemented, this.Advise, this.Unadvise, notImplemented };
            IntPtr vtable = Marshal.AllocHGlobal(IntPtr.Size * this.slots.Length);
            for (int index = 0; (index < this.slots.Length); index = (index + 1))
            {
                Marshal.WriteIntPtr(vtable, index * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(this.slots[index]));
            }
            this.connectionPoint = Marshal.AllocHGlobal(IntPtr.Size);
            Marshal.WriteIntPtr(this.connectionPoint, vtable);
        }

        // Each slot gets the object and two pointer-sized arguments; one that takes fewer ignores the rest.
        private delegate int Slot(IntPtr self, IntPtr a, IntPtr b);

        public int Connections
        {
            get { return this.sinks.Count; }
        }

        /// <summary>
        /// References held on the connection point.
        /// </summary>
        public int References { get; private set; }

        /// <summary>
        /// Does the runtime's part of a cast to _DISPCPlotEvents_Event: creates the event provider
        /// that the interface's ComEventInterfaceAttribute names, with this control.
        /// </summary>
        public _DISPCPlotEvents_Event Events
        {
            get
            {
                ComEventInterfaceAttribute attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(
                    typeof(_DISPCPlotEvents_Event), typeof(ComEventInterfaceAttribute));
                return (_DISPCPlotEvents_Event)Activator.CreateInstance(attribute.EventProvider, this);
            }
        }

        public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
        {
            if ((riid != typeof(_DISPCPlotEvents).GUID))
            {
                throw new COMException("The control has no connection point for this interface.", CONNECT_E_NOCONNECTION);
            }
            ppCP = (IConnectionPoint)Marshal.GetObjectForIUnknown(this.connectionPoint);
        }

        public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
        {
            throw new NotImplementedException();
        }

        public void Raise(int msg, int wparm, int lparm, int val, string txt)
        {
            foreach (IntPtr sink in this.sinks.Values)
            {
                ((_DISPCPlotEvents)Marshal.GetObjectForIUnknown(sink)).SPCEvent(msg, wparm, lparm, val, txt);
            }
        }

        private int QueryInterface(IntPtr self, IntPtr iid, IntPtr result)
        {
            Guid asked = (Guid)Marshal.PtrToStructure(iid, typeof(Guid));
            if ((asked != IUnknownIid) && (asked != typeof(IConnectionPoint).GUID))
            {
                Marshal.WriteIntPtr(result, IntPtr.Zero);
                return E_NOINTERFACE;
            }
            Marshal.WriteIntPtr(result, self);
            ++this.References;
            return 0;
        }

        private int Advise(IntPtr self, IntPtr sink, IntPtr cookie)
        {
            Marshal.AddRef(sink);
            this.lastCookie = (this.lastCookie + 1);
            this.sinks.Add(this.lastCookie, sink);
            Marshal.WriteInt32(cookie, this.lastCookie);
            return 0;
        }

        private int Unadvise(IntPtr self, IntPtr cookie, IntPtr unused)
        {
            IntPtr sink;
            int key = unchecked((int)cookie.ToInt64());
            if (!this.sinks.TryGetValue(key, out sink))
            {
                return CONNECT_E_NOCONNECTION;
            }
            this.sinks.Remove(key);
            Marshal.Release(sink);
            return 0;
        }
    }
}
