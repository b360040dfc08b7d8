/*
 * Define beat grouping options: simple or compound division, and duple through octet beats per
 * measure.
 */
namespace SynergyControls
{
    public enum EqualsOneBeatEnum
    {
        simple = 4,
        compound = 3
    }

    public enum BeatsPerMeasureEnum
    {
        duple = 2,
        triple = 3,
        quadruple = 4,
        quintuple = 5,
        sextuple = 6,
        septuple = 7,
        octet = 8
    }
}
