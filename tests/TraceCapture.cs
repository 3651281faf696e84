using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// The library's singletons and Trace listeners are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorvaDex.Tests
{
    /// <summary>
    /// Collects what ErrorReporter writes through Trace while it is open.
    /// </summary>
    public sealed class TraceCapture : IDisposable
    {
        private readonly StringWriter writer = new StringWriter();
        private readonly TextWriterTraceListener listener;

        public TraceCapture()
        {
            listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
        }

        public string Text
        {
            get
            {
                listener.Flush();
                return writer.ToString();
            }
        }

        public void Dispose()
        {
            Trace.Listeners.Remove(listener);
        }
    }
}
