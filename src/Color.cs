/*
 * A colour given by its alpha, red, green and blue components. The default colour, all
 * components 0, is transparent.
 */
using System;

namespace BaseUtil.Net.Value.Presentation
{
    public readonly struct Color : IEquatable<Color>
    {
        #region Properties

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        #endregion

        #region Construction

        public Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        #endregion

        #region Functions

        public bool Equals(Color other)
        {
            return A == other.A && R == other.R && G == other.G && B == other.B;
        }

        public override bool Equals(object obj)
        {
            return obj is Color other && Equals(other);
        }

        public override int GetHashCode()
        {
            return (A << 24) | (R << 16) | (G << 8) | B;
        }

        public static bool operator ==(Color left, Color right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Color left, Color right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// The components in hexadecimal, for example "#FF0000FF" for opaque blue.
        /// </summary>
        public override string ToString()
        {
            return $"#{A:X2}{R:X2}{G:X2}{B:X2}";
        }

        #endregion
    }
}
