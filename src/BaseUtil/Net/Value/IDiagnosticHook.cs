/*
 * Watches writes of values: called with the new value and the owner's debug information just
 * before and just after the value is stored.
 */
namespace BaseUtil.Net.Value
{
    public interface IDiagnosticHook
    {
        void PreHook(object value, DebugInformation debugInformation);

        void PostHook(object value, DebugInformation debugInformation);
    }
}
