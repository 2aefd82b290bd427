/*
 * Sends a builder's log messages to the caller's log handler, prefixed with the builder type and
 * the method that logs; with no handler the messages are dropped.
 */
using System;

namespace BaseUtil.Net.Value.Builder
{
    public class LogHandlerBuilder
    {
        #region Fields

        private readonly Type _ownerType;

        #endregion

        #region Properties

        public Action<string> LogHandler { get; set; }

        #endregion

        #region Construction

        public LogHandlerBuilder(Type ownerType)
        {
            _ownerType = ownerType;
        }

        #endregion

        #region Functions

        public void Log(string message)
        {
            LogHandler?.Invoke(message);
        }

        public void LogWarning(string message, DebugInformation debugInformation, string methodName)
        {
            Log($"{GetLogPrefix(methodName)} WARNING for {debugInformation?.FullName} : {message}");
        }

        /// <summary>
        /// For example "[ChoicePropertyBuilder`1.BuildResult]".
        /// </summary>
        public string GetLogPrefix(string methodName)
        {
            return $"[{_ownerType.Name}.{methodName}]";
        }

        #endregion
    }
}
