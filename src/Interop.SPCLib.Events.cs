namespace SPCLib
{
    /// <summary>
    /// The handler of SPCEvent; it gets the five values the control raised.
    /// </summary>
    public delegate void _DISPCPlotEvents_SPCEventEventHandler(int msg, int wparm, int lparm, int val, string txt);

    /// <summary>
    /// Strongly-typed events of the control. A cast of the control to this interface makes the
    /// runtime create the event provider named here, with the control as its argument.
    /// </summary>
    [System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(_DISPCPlotEvents), typeof(_DISPCPlotEvents_EventProvider))]
    public interface _DISPCPlotEvents_Event
    {
        event _DISPCPlotEvents_SPCEventEventHandler SPCEvent;
    }

    internal sealed partial class _DISPCPlotEvents_EventProvider : _DISPCPlotEvents_Event
    {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

        private System.Collections.ArrayList m_aEventSinkHelpers;

        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        event _DISPCPlotEvents_SPCEventEventHandler _DISPCPlotEvents_Event.SPCEvent
        {
            add { this.add_SPCEvent(value); }
            remove { this.remove_SPCEvent(value); }
        }

        /// <summary>
        /// Unadvises every sink and releases the connection point, under the same lock as add and
        /// remove; the next add calls Init again.
        /// </summary>
        public void Finalize()
        {
            lock (this)
            {
                if ((this.m_ConnectionPoint != null))
                {
                    foreach (_DISPCPlotEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers)
                    {
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
        }
    }
}
