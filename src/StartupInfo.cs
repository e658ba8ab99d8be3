/*
 * Holds a startup date with the run state, which is stopped, starting up or running, numbered 0 to
 * 2.
 */
using System;

namespace Elvidor.Util
{
    public class StartupInfo
    {
        public DateTime StartupDate { get; set; }

        public TelleliaRunState TelleliaRunState { get; set; }
    }

    /// <summary>
    /// 助手运行状态
    /// </summary>
    public enum TelleliaRunState
    {
        Stopped = 0,
        Startup = 1,
        Running = 2
    }
}
