/*
 * Receives the log messages of a property while it is enabled.
 */
namespace BaseUtil.Net.Value.Presentation
{
    public interface ILogger
    {
        bool IsEnabled { get; }

        void Log(string message);

        void ActivateLog();

        void DeactivateLog();
    }
}
