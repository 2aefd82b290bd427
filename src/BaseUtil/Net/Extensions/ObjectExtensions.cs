/*
 * Argument checks usable on any reference.
 */
using System;

namespace BaseUtil.Net.Extensions
{
    public static class ObjectExtensions
    {
        #region Functions

        /// <summary>
        /// Throws ArgumentNullException naming the argument when the reference is null.
        /// </summary>
        public static void ThrowIfNull<T>(this T value, string name) where T : class
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        #endregion
    }
}
