/*
 * Handler of the event telling that a requested value was stored as another, adjusted one.
 */
namespace BaseUtil.Net.Value
{
    public delegate void ValueAdjustedEventHandler<T>(object sender, ValueAdjustedEventArgs<T> e);
}
