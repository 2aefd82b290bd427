/*
 * The shared source of ids for values and properties; each call returns the next number, safely
 * across threads.
 */
using System.Threading;
using BaseUtil.Net.Id;

namespace BaseUtil.Net.Value
{
    public class ValueIDGeneratorSingleton : IIdGenerator<int>
    {
        #region Fields

        private int _lastId;

        #endregion

        #region Properties

        public static ValueIDGeneratorSingleton Instance { get; } = new ValueIDGeneratorSingleton();

        #endregion

        #region Construction

        private ValueIDGeneratorSingleton()
        {
        }

        #endregion

        #region Functions

        public int GetNext()
        {
            return Interlocked.Increment(ref _lastId);
        }

        #endregion
    }
}
