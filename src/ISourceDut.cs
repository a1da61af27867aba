/*
 * Declares the settings common to any signal source under test: options, amplitude, frequency and
 * its limits, output and modulation state, and named vernier levels.
 */
using System.Collections.Generic;

namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// A generic signal source.
    /// </summary>
    public interface ISourceDut : IInstrument
    {
        bool OptionPresent(string option);
        List<string> Options { get; }
        string GetOptionString();
        double Amplitude_dBm { get; set; }
        void ApplyDutState(Dictionary<string, string> state);
        /// <summary>
        /// Given in MHz; the tests expect Hz on the bus, so 1000.5 goes out as 1000500000.
        /// </summary>
        double Frequency_MHz { get; set; }
        double GetVernier(VernierLevelEnum vernier);
        void SetVernier(VernierLevelEnum vernier);
        double MaxFrequency_MHz { get; }
        double MinFrequency_MHz { get; }
        bool ModulationState { get; set; }
        void PowerOnPreset();
        bool RFState { get; set; }
    }
}
