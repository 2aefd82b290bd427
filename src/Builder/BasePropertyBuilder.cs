/*
 * Holds the settings that every property builder shares: colour, read-only flag, change callback
 * and source ownership. Reset restores the defaults: a transparent colour, not read-only, not
 * owning the source and no callback. AppendCreationDetails writes the colour and read-only lines
 * into a creation log.
 */
using System;
using System.Text;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    internal class BasePropertyBuilder
    {
        /// <summary>
        /// A colour with all four components set to 0 is the default colour. IsTransparent compares
        /// against it with Equals.
        /// </summary>
        public static readonly Color Transparent = new Color(0, 0, 0, 0);
        internal Color Color{ get; set; }
        internal bool IsReadOnly { get; set; }
        internal Action ValueChangedCallback { get; set; }
        internal bool SourceOwnership { get; set; }
        public static bool IsTransparent(Color color) => color.Equals(Transparent);

        public BasePropertyBuilder()
        {
            Reset();
        }

        public void Reset()
        {
            Color = Transparent;
            IsReadOnly = false;
            SourceOwnership = false;
            ValueChangedCallback = null;
        }

        public void AppendCreationDetails(StringBuilder stringBuilder)
        {
            // The default colour is reported as transparent instead of printing its components.
            stringBuilder.AppendLine(IsTransparent(Color) ? "Color is transparent." : $"Color :  \"{Color}\"");
            stringBuilder.AppendLine($"ReadOnly :  \"{IsReadOnly}\"");
        }
    }
}
