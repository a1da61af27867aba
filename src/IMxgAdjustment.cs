/*
 * Declares adjustment-level control of a signal generator beyond ISourceDut: ALC and attenuator
 * hold and levels, model queries, I/Q and ARB settings, raw latch and analog-bus access, cal-array
 * reads, writes and storage, and per-module data. The tests show the driver remembers the last
 * selected latch and analog-bus node and skips reselecting them until a lock command, reset, node
 * calibration or zeroing intervenes.
 */
using System.Collections.Generic;

namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// Adjustment and calibration of a signal generator: latches, analog bus, cal arrays, ALC and
    /// attenuator, ARB and module data.
    /// </summary>
    public interface IMxgAdjustment : ISourceDut
    {
        bool ReOpenComInterface(int timeout_sec);
        bool CloseComInterface();

        // ALC and attenuator
        bool AlcHold { get; set; }
        bool AlcOpen { get; set; }
        bool AttenHoldState { get; set; }
        bool AttenBypassState { get; set; }
        /// <summary>
        /// In the tests, setting this or AttenLevel_dB first writes attenuator auto off.
        /// </summary>
        double AlcLevel_dBm { get; set; }
        double AttenLevel_dB { get; set; }
        /// <summary>
        /// SetVernier queries this trip point before it sets the amplitude in the tests.
        /// </summary>
        double AttenTripPoint { get; }
        /// <summary>
        /// Writes a model-specific code to the RF or MW attenuator latch; an unsupported value
        /// throws before anything is sent.
        /// </summary>
        void SetAtten(int atten_dB);
        /// <summary>
        /// Reads the ALC loop integrator node on the analog bus; the tests count -9 and 9.5 as
        /// unleveled and 0.5 and 8.99 as not.
        /// </summary>
        bool unleveled { get; }
        /// <summary>
        /// On RF models this also reads back and rewrites the modulator drive latch; microwave
        /// models write only the bandwidth latch.
        /// </summary>
        void SetALCSpeedUp(bool highBw);
        void DoPowerSearch();
        void PowerSearchMode(bool state);
        double GetMaxSpecPower(double freq_MHz);

        // Model and source
        bool IsDigital { get; }
        bool IsSingleLoop { get; }
        bool IsTripleLoop { get; }
        bool IsuWave { get; }
        bool DigModState { get; set; }
        DigModSourceEnum DigModSource { get; set; }
        bool InternalFrequencyReference { get; set; }

        // I/Q and ARB
        bool IQModDCBias { get; set; }
        double IQRunTimeScaling { get; set; }
        double BBFreqOffset { get; set; }
        IQAttenEnum IQAttenState { get; set; }
        double IQAtten { get; set; }
        IQAutoAttenConfigEnum IQAutoAttenConfiguration { get; set; }
        /// <summary>
        /// The first read selects the External3 configuration, and each read triggers two level
        /// measurements before the query.
        /// </summary>
        double IQExtInputRms { get; }
        double ArbRunTimeScalingPercent { get; set; }
        /// <summary>
        /// The tests expect Undefined to be written as ON, and a reply of ? to be read as
        /// Undefined.
        /// </summary>
        MxgRfSrcArbState DualArbState { get; set; }
        double BaseBandFreqOffsetMHz { get; set; }
        MxgRfSrcSpitfireIQModBias IQModBias { set; }
        double ArbClockRateMHz { get; set; }
        double DualArbSampleClockRateMHz { get; set; }
        void SetArbIqDcLevel(double iValue, double qValue);
        bool IsWaveformInMemory(string waveformName);
        /// <summary>
        /// The name NONE loads the built-in test waveform instead of a named one.
        /// </summary>
        void LoadArbWaveform(string WaveformName);
        void BaseBandFreqOffsetPhaseReset();

        // Latches and analog bus
        void WriteLatch(string latchName, string value);
        void WriteLatch(string latchName, double value);
        double ReadLatch(string latchName);
        /// <summary>
        /// Lock commands select the latch with a different command, so the next WriteLatch
        /// reselects its own latch.
        /// </summary>
        void LockLatch(string latchName);
        void UnlockLatch(string latchName);
        bool LockLatchState(string latchName);
        double ReadAbus(string abusName, int numSamples, double period, double delayMs);
        void CalAbusNode(string abusNode, int numAverage, int period);
        void ZeroAbusNode();

        // Cal arrays
        List<string> CalArrayNames();
        int GetCalArraySize(string calArrayName);
        void SetCalArraySize(string calArrayName, int numberOfElements);
        void WriteCal(string calArrayName, int index, double value);
        double ReadCal(string calArrayName, int index);
        void WriteCalArray(string calArrayName, List<double> calArray);
        void WriteCalArray(string calArrayName, List<List<double>> calArray);
        void InitAndWriteCalArray(string calArrayName, List<double> calArray, double value);
        List<double> GetCalArray(string calArrayName);
        List<List<double>> GetTwoDimCalArray(string arrayName);
        void StoreCal(string calArrayName);
        void StoreCalToEeprom();
        void FlushCal();
        void BackupCals();
        void RestoreCals();
        void RefreshCals();
        void RestoreCalArray(string calArrayName);

        // Presets
        void HardPreset();

        // Module data
        string ModulePartNumber(MxgBoardNameEnum moduleName);
        string ModuleSerialNumber(MxgBoardNameEnum moduleName);
        string ModuleVuf(MxgBoardNameEnum moduleName);
        string ModuleHwid(MxgBoardNameEnum moduleName);
        string ModuleOfRev(MxgBoardNameEnum moduleName);

        // Block I/O and Hermes latches
        void WriteScpiBlock(string scpiCommand, byte[] data, bool flushAndEnd);
        byte[] ReadScpiBlock();
        void WriteHermesLatch(string latchName, double value);
        void WriteHermesLatch(string latchName, double value, string registerMap);
        double ReadHermesLatch(string latchName);
        double ReadHermesLatch(string latchName, string registerMap);
        void programHermesFpga(int position, string filename);
        void programHermesFpga(int position, byte[] fpgaImage);

        // User flatness
        int numUserFlatnessPoints { get; set; }
        double getFlatnessCalFreq(int point);
        void FlatnessCalPair(double freq_hz, double correction_dB);
    }
}
