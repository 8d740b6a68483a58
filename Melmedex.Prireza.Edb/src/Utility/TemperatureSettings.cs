using Melmedex.Prireza.Edb.Cell;

namespace Melmedex.Prireza.Edb.Utility
{
    /// <summary>
    /// Temperature settings
    /// </summary>
    public class TemperatureSettings
    {
        /// <summary>
        /// Construct a new TemperatureSettings instance
        /// </summary>
        public TemperatureSettings()
        {
            // Temperature dependence and feedback are off by default, so the 22 degree Celsius
            // temperature is a fixed operating point.
            IncludeTempDependence = false;
            EnableThermalFeedback = false;
            // The string is converted to Value by an explicit cast and includes its unit.
            Temperature = (Value)"22cel";
        }

        /// <summary>
        /// Construct a new TemperatureSettings instance
        /// </summary>
        /// <param name="includeTempDependence">Temperature Dependent Dc Settings</param>
        /// <param name="enableThermalFeedback">Whether thermal feedback is enabled</param>
        /// <param name="temperature">The temperature</param>
        public TemperatureSettings(bool includeTempDependence, bool enableThermalFeedback, Value temperature)
        {
            IncludeTempDependence = includeTempDependence;
            EnableThermalFeedback = enableThermalFeedback;
            Temperature = temperature;
        }

        /// <summary>
        /// Temperature Dependent Dc Settings
        /// </summary>
        public bool IncludeTempDependence { get; set; }

        /// <summary>
        /// Whether thermal feedback is enabled
        /// </summary>
        public bool EnableThermalFeedback { get; set; }
        /// <summary>
        /// The temperature
        /// </summary>
        public Value Temperature { get; set; }
    }
}
