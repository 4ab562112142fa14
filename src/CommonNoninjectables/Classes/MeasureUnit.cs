/*
 * An immutable measure unit: its numeric id, label and type of measurement can be set only through
 * the constructor.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.Classes
{
    public class MeasureUnit
    {
        public MeasureUnit(int id, string label, TypeOfMeasurement typeOfMeasurement)
        {
            Id = id;
            Label = label;
            TypeOfMeasurement = typeOfMeasurement;
        }

        public int Id { get; }
        public string Label { get; }
        public TypeOfMeasurement TypeOfMeasurement { get; }
    }
}
