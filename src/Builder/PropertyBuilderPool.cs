/*
 * Hands out property builders; each call gives the caller a builder of its own.
 */
using System;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// Nothing is kept or reused here. Each Get method constructs and returns a new builder, so two
    /// calls never share settings.
    /// </summary>
    public class PropertyBuilderPool
    {
        #region Properties

        /// <summary>
        /// The instance is created once, when the type is first used. It has no fields, so every
        /// caller sees the same behaviour.
        /// </summary>
        public static PropertyBuilderPool Instance { get; } = new PropertyBuilderPool();

        #endregion

        #region Functions

        public ValuePropertyBuilder<T> GetValuePropertyBuilderInstance<T>()
        {
            return new ValuePropertyBuilder<T>();
        }

        /// <summary>
        /// The IComparable constraint only passes on the one that NumericPropertyBuilder&lt;T&gt;
        /// declares.
        /// </summary>
        public NumericPropertyBuilder<T> GetNumericPropertyBuilderInstance<T>() where T : IComparable
        {
            return new NumericPropertyBuilder<T>();
        }

        public ChoicePropertyBuilder<T> GetChoicePropertyBuilderInstance<T>()
        {
            return new ChoicePropertyBuilder<T>();
        }

        #endregion
    }
}
