using System.Diagnostics;

namespace Elvidor.Util
{
    /// <summary>
    /// AppDiag 提供对于应用程序试验版本发布诊断的静态成员。
    /// </summary>
    public class AppDiag
    {
        /// <summary>
        /// WriteDebugMessage 记录调试消息。
        /// </summary>
        /// <param name="message">指定要记录的调试说明字符串。</param>
        /// <remarks>
        /// 说明：只有在 DEBUG 常量被定义的方法中才会输出记录。
        /// </remarks>
        public static void WriteDebugMessage(string message)
        {
#if DEBUG
            Trace.WriteLine(message);
#endif
        }

        /// <summary>
        /// WriteDebugMessageFormat 记录调试消息格式串。
        /// </summary>
        /// <param name="format">指定要记录的调试消息的样式。</param>
        /// <param name="parameters">指定要记录的调试消息的参数列表。</param>
        /// <remarks>
        /// 说明：只有在 DEBUG 常量被定义的方法中才会输出记录。
        /// </remarks>
        public static void WriteDebugMessageFormat(string format, params object[] parameters)
        {
#if DEBUG
            Trace.WriteLine(string.Format(format, parameters));
#endif
        }

        /// <summary>
        /// DebugAssert 对指定条件断言。
        /// </summary>
        /// <param name="condition">指定条件。</param>
        /// <remarks>
        /// 说明：只有在 DEBUG 常量被定义的方法中才会断言。
        /// </remarks>
        public static void DebugAssert(bool condition)
        {
#if DEBUG
            Debug.Assert(condition);
#endif
        }
    }
}
