namespace Elvidor.Util
{
    /// <summary>
    /// Handler signature for events that deliver arriving IPC data.
    /// </summary>
    public delegate void IPCDataArrivedEventHandler(object sender, IPCDataArrivedEventArgs e);
}
