/*
 * Hands out value builders; each call gives the caller a builder of its own.
 */
using System;

namespace BaseUtil.Net.Value.Builder
{
    /// <summary>
    /// Keeps no state of its own. Each Get method constructs and returns a new builder, so no two
    /// callers share settings and a caller never gets a builder that another has already filled.
    /// </summary>
    public class ValueBuilderPool
    {
        #region Properties

        /// <summary>
        /// Sharing this one instance is harmless because the class has no fields. Every call still
        /// makes a fresh builder.
        /// </summary>
        public static ValueBuilderPool Instance { get; } = new ValueBuilderPool();

        #endregion

        #region Functions

        public ObservableValueBuilder<T> GetObservableValueBuilderInstance<T>()
        {
            return new ObservableValueBuilder<T>();
        }

        public BoundedValueBuilder<T> GetBoundedValueBuilderInstance<T>() where T : IComparable
        {
            return new BoundedValueBuilder<T>();
        }

        public ChoiceValueBuilder<T> GetChoiceValueBuilderInstance<T>()
        {
            return new ChoiceValueBuilder<T>();
        }

        #endregion
    }
}
