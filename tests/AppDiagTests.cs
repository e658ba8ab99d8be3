/*
 * Checks that AppDiag's plain and formatted debug calls reach the trace listeners. It adds a
 * listener over a StringWriter and expects each message on its own line, with the format arguments
 * filled in.
 */
using System.Diagnostics;
using System.IO;
using Elvidor.Util;
using Xunit;

namespace Elvidor.Util.Tests
{
    public class AppDiagTests
    {
        [Fact]
        public void DebugMessagesReachTheTraceListeners()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            try
            {
                AppDiag.WriteDebugMessage("plain message");
                AppDiag.WriteDebugMessageFormat("{0} of {1}", 1, 2);
                listener.Flush();
            }
            finally
            {
                // Removed in finally so the listener never outlives this test, even when a call
                // throws.
                Trace.Listeners.Remove(listener);
            }
            Assert.Equal("plain message" + writer.NewLine + "1 of 2" + writer.NewLine, writer.ToString());
        }
    }
}
