/*
 * The measurement units a value can carry. None and Undefined mark values without a unit; the
 * others form two families, length and time, and convert only within their family.
 */
namespace BaseUtil.Net.Unit
{
    public enum UnitType
    {
        None,
        Undefined,

        #region Length

        Millimeter,
        Centimeter,
        Meter,

        #endregion

        #region Time

        Millisecond,
        Second

        #endregion
    }
}
