/*
 * Converts a value of one type to another type and back.
 */
namespace BaseUtil.Net.Value.Presentation
{
    public interface IConverter<TA, TB>
    {
        TB Convert(TA value);

        TA ConvertBack(TB value);
    }
}
