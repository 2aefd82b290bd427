/*
 * Hands out identifiers, a new one on every call.
 */
namespace BaseUtil.Net.Id
{
    public interface IIdGenerator<T>
    {
        T GetNext();
    }
}
