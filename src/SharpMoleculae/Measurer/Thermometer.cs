/*
 * Holds one temperature reading: MeasureTemperature copies the matter's value at that moment, and
 * SetTemperature overrides it directly.
 */
using SharpMoleculae.Matters;

namespace SharpMoleculae.Measurer
{
    public class Thermometer
    {
        public double Temperature { get; private set; }
        public void MeasureTemperature(Matter matter)
        {
            Temperature = matter.Temperature;
        }

        public void SetTemperature(double value)
        {
            Temperature = value;
        }
    }
}
