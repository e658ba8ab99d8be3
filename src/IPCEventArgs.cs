using System;

namespace Elvidor.Util
{
    /// <summary>
    /// Handler signature for events that deliver arriving IPC data.
    /// </summary>
    public delegate void IPCDataArrivedEventHandler(object sender, IPCDataArrivedEventArgs e);

    /// <summary>
    /// Carries the IPC data that has arrived to the handlers of the event.
    /// </summary>
    public class IPCDataArrivedEventArgs : EventArgs
    {
        public IPCDataArrivedEventArgs(object data)
        {
            Data = data;
        }

        public object Data { get; }
    }
}
