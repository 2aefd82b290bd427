/*
 * The kind of incrementer strategy that steps by a ratio; builders recognise it by its type.
 */
using System;

namespace BaseUtil.Net.Value.Presentation
{
    public abstract class RatioStrategy<T> : BaseIncrementerStrategy<T> where T : IComparable
    {
    }
}
