using UnityEngine;

namespace Velverix.Utilities
{
    // One message kept by Logger.
    public class LogMessage
    {
        public string Message;
        /// <summary>
        /// Unity's level for the message: Log, Warning, Error, and so on.
        /// </summary>
        public LogType MessageType;
        public string LogTime;
        public string StackTrace;
    }
}
