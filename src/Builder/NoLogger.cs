/*
 * Provides a logger that reports itself disabled and ignores every message and activation call.
 */
namespace BaseUtil.Net.Value.Presentation.Builder
{
    public class NoLogger : ILogger
    {
        private static NoLogger _instance;

        public bool IsEnabled => false;

        /// <summary>
        /// Creates the single instance on the first call and returns it afterward.
        /// </summary>
        public static NoLogger Instance()
        {
            if (_instance == null)
                _instance = new NoLogger();
            return _instance;
        }

        public void Log(string message)
        {
        }

        public void ActivateLog()
        {
        }

        public void DeactivateLog()
        {
        }
    }
}
