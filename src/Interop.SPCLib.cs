/*
 * Exposes a COM object's SPCEvent callbacks as .NET delegate subscriptions. An event provider
 * wraps the object's connection point container; the first added handler looks up the connection
 * point, and each handler gets its own sink that is advised there. Native calls reach a sink's
 * SPCEvent, which forwards them to its delegate. Removing a handler unadvises its sink, and
 * removing the last one releases the connection point so that a later add looks it up again. The
 * add and remove methods lock the provider while they change the connection point and sink list.
 */
namespace SPCLib
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The interface is IDispatch-based, so the source calls back by dispatch id rather than
    /// through a vtable.
    /// </summary>
    [System.Runtime.InteropServices.ComImport]
    [System.Runtime.InteropServices.GuidAttribute("040890A2-FF6E-11D0-A86D-9A560342D41A")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FNonExtensible)]
    public interface _DISPCPlotEvents
    {

        /// <summary>
        /// Dispatch id 1 is how the event source selects this callback when it invokes the sink.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig | System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SPCEvent(
            int msg, 
            int wparm, 
            int lparm, 
            int val, 
            [System.Runtime.InteropServices.MarshalAs(UnmanagedType.BStr)] string txt);
    }

    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(ClassInterfaceType.None)]
    public sealed class _DISPCPlotEvents_SinkHelper : _DISPCPlotEvents
    {

        /// <summary>
        /// Holds the cookie from Advise; it stays zero until the sink is advised.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Each sink forwards to exactly one handler.
        /// </summary>
        public _DISPCPlotEvents_SPCEventEventHandler m_SPCEventDelegate;

        public void SPCEvent(int msg, int wparm, int lparm, int val, string txt)
        {
            // While the delegate is still null, the event is dropped.
            if ((this.m_SPCEventDelegate != null))
            {
                this.m_SPCEventDelegate(msg, wparm, lparm, val, txt);
            }
        }


        /// <summary>
        /// Creates instance of event sink helper class that will handle native events thrown by underlying type.
        /// </summary>
        internal _DISPCPlotEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_SPCEventDelegate = null;
        }
    }

    /// <summary>
    /// Provides strongly-typed events from originating object.
    /// </summary>
    internal sealed partial class _DISPCPlotEvents_EventProvider : System.IDisposable
    {

        # region strongly-typed event member accessors
        /// <summary>
        /// Adds strongly typed event wrapper
        /// </summary>
        public void add_SPCEvent(_DISPCPlotEvents_SPCEventEventHandler handler)
        {
            // Locking the provider keeps the connection point and sink list consistent between
            // concurrent add and remove calls.
            lock (this)
            {
                // The connection point is null on the first add and after the last handler is
                // removed, so Init runs again in both cases.
                if ((this.m_ConnectionPoint == null))
                {
                    this.Init();
                }
                _DISPCPlotEvents_SinkHelper sinkHelper = new _DISPCPlotEvents_SinkHelper();
                // The sink is advised before its delegate is set; an event arriving in between
                // hits the null check in SPCEvent and is ignored.
                // The cookie from Advise is the only key Unadvise accepts, so it is stored on the
                // sink that owns it.
                this.m_ConnectionPoint.Advise(sinkHelper, out sinkHelper.m_dwCookie);
                sinkHelper.m_SPCEventDelegate = handler;
                this.m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        public void remove_SPCEvent(_DISPCPlotEvents_SPCEventEventHandler handler)
        {
            lock (this)
            {
                if ((this.m_aEventSinkHelpers != null))
                {
                    // Reading the count before the loop is fine because the loop breaks right
                    // after RemoveAt.
                    int cnt = this.m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < cnt); index = (index + 1))
                    {
                        _DISPCPlotEvents_SinkHelper sinkHelper = ((_DISPCPlotEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        // Delegate equality compares target and method, so a handler added twice
                        // needs two remove calls, each removing the earliest matching sink.
                        if (((sinkHelper.m_SPCEventDelegate != null) 
                                    && sinkHelper.m_SPCEventDelegate.Equals(handler)))
                        {
                            this.m_aEventSinkHelpers.RemoveAt(index);
                            this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // cnt is the count before removal, so 1 means the list is now empty;
                            // with two handlers, the first remove keeps the connection and the
                            // second releases it.
                            if ((cnt == 1))
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                // With the list null, later removes do nothing until an add calls
                                // Init again.
                                this.m_aEventSinkHelpers = null;
                            }
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        private void Init()
        {
            // FindConnectionPoint looks up the outgoing interface with this identifier and writes
            // the result to m_ConnectionPoint.
            Guid tempGUID = new Guid(new byte[] {
                        162,
                        144,
                        8,
                        4,
                        110,
                        255,
                        208,
                        17,
                        168,
                        109,
                        154,
                        86,
                        3,
                        66,
                        212,
                        26});
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tempGUID, out this.m_ConnectionPoint);
            // Each Init starts with an empty sink list.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        public _DISPCPlotEvents_EventProvider(object connectionPointContainerObject)
        {
            // The cast fails at construction if the object is not a connection point container; no
            // connection is made until the first add.
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(connectionPointContainerObject));
        }

        public void Dispose()
        {
            // Runs the finalizer cleanup now, then suppresses the GC's own finalizer call so that
            // cleanup does not run again.
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
}
