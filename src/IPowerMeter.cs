/*
 * Declares a power meter on top of IInstrument: channel, trigger and averaging set-up,
 * calibration, zeroing and three reading calls. Sensor settings sit in the separate IPowerSensor,
 * which callers reach by a cast.
 */
using Agilent.Etms.MeasurementDrivers.Interfaces;

namespace Agilent.CalTest.MeasurementDrivers.SS.Interfaces
{
    /// <summary>
    /// A power meter: channel set-up, calibration, zeroing and power readings.
    /// </summary>
    public interface IPowerMeter : IInstrument
    {
        int Channel { get; set; }
        string TriggerMode { get; set; }
        int Resolution { get; set; }
        int ReadingsPerSecond { get; set; }
        int NumAverages { get; set; }
        void SetAveragingToAuto();
        bool CalMeter();
        bool CalMeter(bool bypassConnectionPrompts);
        bool ZeroMeter();
        double ReadPower();
        double FetchPower();
        double MeasPower();
    }
}
