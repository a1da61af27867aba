namespace Agilent.CalTest.MeasurementDrivers.SS.Interfaces
{
    /// <summary>
    /// The power sensor on a meter channel.
    /// </summary>
    public interface IPowerSensor
    {
        double Frequency_MHz { get; set; }
        string SensorRange { get; set; }
        bool IsDualRange { get; }
    }
}
