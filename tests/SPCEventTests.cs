/*
 * Checks, on a fresh stub control per test, how the event provider maps handler adds and removes
 * onto Advise and Unadvise: each raise must reach every added handler, each remove drops one sink,
 * and removing the last or disposing must leave no connections and no references. Handlers append
 * lines to a shared list that the asserts compare.
 */
namespace SPCLib.Tests
{
    using System.Collections.Generic;
    using SPCLib.Stubs;
    using Xunit;

    public class SPCEventTests
    {
        private readonly SPCPlotControl control = new SPCPlotControl();

        /// <summary>
        /// Each entry is the handler's name, then the five values; a null txt concatenates as
        /// nothing, so "a 5 6 7 8 " ends in a space.
        /// </summary>
        private readonly List<string> received = new List<string>();

        private _DISPCPlotEvents_SPCEventEventHandler Handler(string name)
        {
            return (msg, wparm, lparm, val, txt) => this.received.Add(name + " " + msg + " " + wparm + " " + lparm + " " + val + " " + txt);
        }

        [Xunit.Fact]
        public void EveryHandlerReceivesEveryEvent()
        {
            _DISPCPlotEvents_Event events = this.control.Events;
            events.SPCEvent += this.Handler("a");
            events.SPCEvent += this.Handler("b");
            this.control.Raise(1, 2, 3, 4, "x");
            this.control.Raise(5, 6, 7, 8, null);
            Assert.Equal(new[] { "a 1 2 3 4 x", "b 1 2 3 4 x", "a 5 6 7 8 ", "b 5 6 7 8 " }, this.received);
        }

        [Xunit.Fact]
        public void RemoveUnadvisesOneSinkAndTheLastReleasesTheConnectionPoint()
        {
            _DISPCPlotEvents_Event events = this.control.Events;
            _DISPCPlotEvents_SPCEventEventHandler handler = this.Handler("a");
            events.SPCEvent += handler;
            // The same delegate added twice advises two sinks, so one remove leaves one
            // connection, and the raise reaches the handler once.
            events.SPCEvent += handler;
            // Removing a handler that was never added must not throw or drop the others.
            events.SPCEvent -= this.Handler("never added");
            events.SPCEvent -= handler;
            this.control.Raise(1, 2, 3, 4, "once");
            Assert.Equal(new[] { "a 1 2 3 4 once" }, this.received);
            Assert.Equal(1, this.control.Connections);

            events.SPCEvent -= handler;
            Assert.Equal(0, this.control.Connections);
            Assert.Equal(0, this.control.References);
            // A remove with nothing left must not throw, and the next add must connect again.
            events.SPCEvent -= handler;

            events.SPCEvent += handler;
            this.control.Raise(5, 6, 7, 8, "again");
            Assert.Equal(new[] { "a 1 2 3 4 once", "a 5 6 7 8 again" }, this.received);
        }

        [Xunit.Fact]
        public void DisposeUnadvisesEverySinkAndReleasesTheConnectionPoint()
        {
            _DISPCPlotEvents_Event events = this.control.Events;
            events.SPCEvent += this.Handler("a");
            events.SPCEvent += this.Handler("b");
            ((System.IDisposable)events).Dispose();
            this.control.Raise(1, 2, 3, 4, "x");
            Assert.Empty(this.received);
            Assert.Equal(0, this.control.Connections);
            Assert.Equal(0, this.control.References);
        }
    }
}
