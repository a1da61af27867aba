/*
 * Checks the signal-generator driver's command stream and reply parsing, model by model, against
 * the simulated instrument. Each test builds the driver through Mxg, so only commands after the
 * identity query are seen, then sets replies and compares what was written. Several tests also pin
 * down which selections the driver remembers: a repeated latch or analog-bus node is not selected
 * again until something else has used the selector.
 */
using System;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Xunit;

namespace Drivers.Tests
{
    public class MxgAdjustmentTests : DriverTest
    {
        [Fact]
        public void SourceSettings()
        {
            var mxg = Mxg("N5182B");
            mxg.Frequency_MHz = 1000.5;
            mxg.Amplitude_dBm = -10.5;
            mxg.RFState = true;
            mxg.ModulationState = false;
            mxg.DigModState = true;
            mxg.InternalFrequencyReference = false;
            // Frequency goes out in Hz, amplitude in dBm and booleans as 1 and 0; an external
            // reference is written as EXT.
            Sent(":SOURce:FREQuency 1000500000", "source:pow -10.5 dbm", "OUTput:STATe 1",
                "OUTput:MODulation:STATe 0", ":SOUR:DM:STAT 1", "ROSC:SOUR EXT");

            // Replies are keyed case-insensitively and without a leading colon, so these match
            // whatever spelling the driver sends.
            io.SetReply("SOURce:FREQuency?", "2000000000");
            io.SetReply("source:pow?", "-3.25");
            io.SetReply(":SOURce:FREQuency:CENTer? MAX", "6000000000");
            io.SetReply(":SOURce:FREQuency:CENTer? MIN", "9000");
            io.SetReply("output:stat?", "1");
            io.SetReply("OUTput:MODulation:STATe?", "0");
            io.SetReply(":SOUR:DM:STAT?", "1");
            io.SetReply("ROSC:SOUR?", "INT");
            // 2000000000 Hz reads back as 2000 MHz, and 9000 Hz as 0.009 MHz.
            Assert.Equal(2000, mxg.Frequency_MHz);
            Assert.Equal(-3.25, mxg.Amplitude_dBm);
            Assert.Equal(6000, mxg.MaxFrequency_MHz);
            Assert.Equal(6000, mxg.MaxFrequency_MHz);
            Assert.Equal(0.009, mxg.MinFrequency_MHz);
            Assert.True(mxg.RFState);
            Assert.False(mxg.ModulationState);
            Assert.True(mxg.DigModState);
            Assert.True(mxg.InternalFrequencyReference);
            // MaxFrequency_MHz was read twice above but queried once, so the limit is cached.
            Assert.Single(io.Written, ":SOURce:FREQuency:CENTer? MAX");

            var analog = Mxg("N5183A");
            // An analog model drops the digital-modulation setting without writing anything, and
            // reads it as false without asking.
            analog.DigModState = true;
            Assert.False(analog.DigModState);
            Sent();
        }

        [Fact]
        public void Model()
        {
            // With no other reply set, these results depend only on the model in the *IDN? reply.
            Assert.True(Mxg("N5172B").IsDigital);
            Assert.False(Mxg("N5182A").IsuWave);
            var mxg = Mxg("N5183A");
            Assert.False(mxg.IsDigital);
            Assert.True(mxg.IsuWave);

            // The card-data replies cycle: the first query gets the reply starting with 2 and the
            // second the one starting with 4, and each makes its check true.
            io.SetReply("serv:prod:card:data? \"RF\"", "\"2,P1,S1,V1,R1\"", "\"4,P1,S1,V1,R1\"");
            Assert.True(mxg.IsSingleLoop);
            Assert.True(mxg.IsTripleLoop);
        }

        [Fact]
        public void AlcAndAttenuator()
        {
            var mxg = Mxg("N5182B");
            mxg.AlcHold = true;
            mxg.AlcOpen = true;
            mxg.AttenHoldState = true;
            mxg.AttenBypassState = true;
            // AlcHold and AttenHoldState both write attenuator auto off, each with its own
            // spelling; AlcOpen turns the ALC state off.
            Sent(":POW:ATT:AUTO 0", "POW:ALC:STATe 0", "pow:att:auto 0", "pow:att:bypass 1");
            mxg.AlcLevel_dBm = -5.5;
            mxg.AttenLevel_dB = 20;
            // Each level setter first puts the attenuator on hold before it writes the level.
            Sent("pow:att:auto 0", ":POW:ALC:LEV -5.5 dBm", "pow:att:auto 0", ":POW:ATT 20 DB");

            io.SetReply("pow:att:auto?", "0");
            io.SetReply("pow:alc:stat?", "0");
            io.SetReply("pow:att:bypass?", "1");
            io.SetReply(":POW:ALC:LEV?", "-5.5");
            io.SetReply(":POW:ATT?", "20");
            io.SetReply("DIAGnostic:BLOCk:ATTenuation:TRIP?", "-7.5");
            Assert.True(mxg.AlcHold);
            Assert.True(mxg.AlcOpen);
            Assert.True(mxg.AttenHoldState);
            Assert.True(mxg.AttenBypassState);
            Assert.Equal(-5.5, mxg.AlcLevel_dBm);
            Assert.Equal(20, mxg.AttenLevel_dB);
            Assert.Equal(-7.5, mxg.AttenTripPoint);
            io.Written.Clear();

            mxg.SetAtten(20);
            // The value written is the model's latch code for 20 dB, not the dB figure.
            Sent("diag:latch:sel \"RF: ATTEN\"", "diag:latch:val 121");

            // -9 counts as unleveled and 8.99 does not; the node is selected once for both reads.
            io.SetReply("diag:bloc:abus:aver? 100,1", "-9", "8.99");
            Assert.True(mxg.unleveled);
            Assert.False(mxg.unleveled);
            Sent("diag:bloc:abus \"RF: ALC_LOOP_INT\"", "diag:bloc:abus:aver? 100,1", "diag:bloc:abus:aver? 100,1");

            io.SetReply("diag:latch:val?", "95");
            mxg.SetALCSpeedUp(true);
            // A read-modify-write: the bandwidth latch gets 4, then the drive latch is read as 95
            // and written back as 88.
            Sent("diag:latch:sel \"RF: ALC_INT_BW_CTL\"", "diag:latch:val 4",
                "diag:latch:sel \"RF: ALC_MOD_DRV_CTL\"", "diag:latch:val?", "diag:latch:val 88");

            mxg.DoPowerSearch();
            mxg.PowerSearchMode(true);
            // Both power-search calls wait on *OPC? after their command.
            Sent("pow:alc:sear once", "*OPC?", ":DIAGnostic:POWer:ALC:SEARch ON", "*OPC?");
        }

        [Fact]
        public void SetAtten_CodesByModel()
        {
            var rf = Mxg("N5182B");
            // Negative attenuation is accepted and coded for the RF latch.
            rf.SetAtten(-3);
            Sent("diag:latch:sel \"RF: ATTEN\"", "diag:latch:val 254");
            // An unsupported value throws the base Exception type before any command is written.
            Assert.Throws<Exception>(() => rf.SetAtten(7));
            Sent();

            var microwave = Mxg("N5183A");
            microwave.SetAtten(40);
            // Microwave models use the MW attenuator latch with their own codes.
            Sent("diag:latch:sel \"MW: ATTEN\"", "diag:latch:val 16");
            Assert.Throws<Exception>(() => microwave.SetAtten(120));
        }

        [Fact]
        public void Microwave_UsesItsOwnLatchAndAbusNames()
        {
            var mxg = Mxg("N5183A");
            io.SetReply("diag:bloc:abus:aver? 100,1", "9.5");
            Assert.True(mxg.unleveled);
            mxg.SetALCSpeedUp(true);
            // Microwave models read the MW integrator node, count 9.5 as unleveled, and change
            // only the bandwidth latch, with no read-back.
            Sent("diag:bloc:abus \"MW: INT_OUT\"", "diag:bloc:abus:aver? 100,1",
                "diag:latch:sel \"MW: ALC_INT_BW_CNTL\"", "diag:latch:val 0");

            mxg.SetALCSpeedUp(false);
            // The latch is still selected, so only the value is written.
            Sent("diag:latch:val 1");
        }

        [Fact]
        public void SetALCSpeedUp_LowBandwidth_SetsTheDriveField()
        {
            var mxg = Mxg("N5182B");
            io.SetReply("diag:latch:val?", "95");
            mxg.SetALCSpeedUp(false);
            // Low bandwidth writes 2 to the bandwidth latch and turns the 95 read back into 90.
            Sent("diag:latch:sel \"RF: ALC_INT_BW_CTL\"", "diag:latch:val 2",
                "diag:latch:sel \"RF: ALC_MOD_DRV_CTL\"", "diag:latch:val?", "diag:latch:val 90");
        }

        [Fact]
        public void VernierLevels()
        {
            // Set before Mxg, which only replaces the *IDN? reply and clears the written log, so
            // this reply stays in force.
            io.SetReply("DIAGnostic:BLOCk:ATTenuation:TRIP?", "-5");
            var mxg = Mxg("N5182B");
            // With a trip point of -5, Low is expected just above it, at -4.99, compared to nine
            // decimals.
            Assert.Equal(-4.99, mxg.GetVernier(VernierLevelEnum.Low), 9);
            Assert.Equal(0, mxg.GetVernier(VernierLevelEnum.Mid));
            Assert.Equal(5, mxg.GetVernier(VernierLevelEnum.High));
            Assert.Equal(20, mxg.GetVernier(VernierLevelEnum.Max));
            Assert.Equal(-10, mxg.GetVernier(VernierLevelEnum.Fine_Low));
            Assert.Equal(-15, mxg.GetVernier(VernierLevelEnum.Fine_Low_Low));
            Assert.Equal(-15, mxg.GetVernier(VernierLevelEnum.Fine_Floor));
            io.Written.Clear();

            mxg.SetVernier(VernierLevelEnum.High);
            // SetVernier queries the trip point before it writes the High level as an amplitude.
            Sent("DIAGnostic:BLOCk:ATTenuation:TRIP?", "source:pow 5 dbm");

            // Another model puts Mid at -2.5 instead of 0.
            Assert.Equal(-2.5, Mxg("N5167A").GetVernier(VernierLevelEnum.Mid));
        }

        [Fact]
        public void IqAndArb()
        {
            var mxg = Mxg("N5182B");
            mxg.IQAttenState = IQAttenEnum.Auto_Coupled;
            mxg.ArbRunTimeScalingPercent = 70;
            // Undefined is expected to write ARB state ON.
            mxg.DualArbState = MxgRfSrcArbState.Undefined;
            mxg.DualArbState = MxgRfSrcArbState.Off;
            mxg.BaseBandFreqOffsetMHz = 1.5;
            mxg.BBFreqOffset = 2.5;
            mxg.IQModBias = MxgRfSrcSpitfireIQModBias.Off;
            mxg.ArbClockRateMHz = 100;
            mxg.DualArbSampleClockRateMHz = 50;
            // NONE selects the built-in test waveform, while W1 is loaded by its quoted name.
            mxg.LoadArbWaveform("NONE");
            mxg.LoadArbWaveform("W1");
            mxg.BaseBandFreqOffsetPhaseReset();
            Sent("dm:mod:att:auto on", ":RAD:ARB:RSCALING 70", ":RAD:ARB:STAT ON", ":RAD:ARB:STAT OFF",
                ":RAD:ARB:BAS:FREQ:OFFSET 1.5 MHz", "SERVice:PRODuction:CALibrate:SOURce:FREQuency:OFFSet 2.5",
                "DIAG:POW:ALC:SEARCH:BIAS OFF", ":RAD:DMOD:ARB:SCLOCK:RATE 100 MHz", ":RAD:ARB:SCLOCK:RATE 50 MHz",
                ":RAD:ARB:GEN:TEST:WAV", ":RAD:ARB:WAV \"W1\"", ":RAD:ARB:BAS:FREQ:OFFSET:PHAS:RES");

            io.SetReply("dm:mod:att:auto?", "0");
            io.SetReply(":RAD:ARB:RSCALING?", "70");
            // The three state replies are read in turn as Off, On and Undefined.
            io.SetReply(":RAD:ARB:STAT?", "0", "1", "?");
            io.SetReply(":RAD:ARB:BAS:FREQ:OFFSET?", "1500000");
            io.SetReply(":RAD:DMOD:ARB:SCLOCK:RATE?", "1.25e8");
            io.SetReply(":RAD:ARB:SCLOCK:RATE?", "5e7");
            // A size of -1 is expected to mean the waveform is absent; 0 counts as present.
            io.SetReply("MEM:SIZE? \"W1\"", "-1", "0");
            Assert.Equal(IQAttenEnum.Uncoupled, mxg.IQAttenState);
            Assert.Equal(70, mxg.ArbRunTimeScalingPercent);
            Assert.Equal(MxgRfSrcArbState.Off, mxg.DualArbState);
            Assert.Equal(MxgRfSrcArbState.On, mxg.DualArbState);
            Assert.Equal(MxgRfSrcArbState.Undefined, mxg.DualArbState);
            Assert.Equal(1.5, mxg.BaseBandFreqOffsetMHz);
            Assert.Equal(125, mxg.ArbClockRateMHz);
            Assert.Equal(50, mxg.DualArbSampleClockRateMHz);
            Assert.False(mxg.IsWaveformInMemory("W1"));
            Assert.True(mxg.IsWaveformInMemory("W1"));
            io.Written.Clear();

            // The first IQExtInputRms read selects the External3 configuration, which later reads
            // back without a query; each read sends two measure commands before it asks for the
            // level.
            io.SetReply("dm:mod:att:ext:lev?", "0.25");
            Assert.Equal(0.25, mxg.IQExtInputRms);
            Assert.Equal(IQAutoAttenConfigEnum.External3, mxg.IQAutoAttenConfiguration);
            Assert.Equal(0.25, mxg.IQExtInputRms);
            Sent("dm:mod:att:ext External3", "dm:mod:att:ext:lev:meas", "dm:mod:att:ext:lev:meas", "dm:mod:att:ext:lev?",
                "dm:mod:att:ext:lev:meas", "dm:mod:att:ext:lev:meas", "dm:mod:att:ext:lev?");
        }

        [Fact]
        public void Latches()
        {
            var mxg = Mxg("N5182B");
            // A string value is written as given, and the latch is selected only once for the
            // three calls that follow.
            mxg.WriteLatch("RF: ATTEN", "12.5");
            mxg.WriteLatch("RF: ATTEN", 255);
            io.SetReply("diag:latch:val?", "255");
            Assert.Equal(255, mxg.ReadLatch("RF: ATTEN"));
            Sent("diag:latch:sel \"RF: ATTEN\"", "diag:latch:val 12.5", "diag:latch:val 255", "diag:latch:val?");

            // Locking uses its own selector spelling, so every write after a lock command selects
            // the latch again.
            mxg.LockLatch("RF: X");
            mxg.WriteLatch("RF: ATTEN", 125);
            mxg.UnlockLatch("RF: X");
            mxg.WriteLatch("RF: ATTEN", 124);
            io.SetReply("SERV:PROD:LATC:LOCK?", "1");
            Assert.True(mxg.LockLatchState("RF: X"));
            mxg.WriteLatch("RF: ATTEN", 123);
            Sent("diag:latch:select \"RF: X\"", "SERV:PROD:LATC:LOCK 1",
                "diag:latch:sel \"RF: ATTEN\"", "diag:latch:val 125",
                "diag:latch:select \"RF: X\"", "SERV:PROD:LATC:LOCK 0",
                "diag:latch:sel \"RF: ATTEN\"", "diag:latch:val 124",
                "diag:latch:select \"RF: X\"", "SERV:PROD:LATC:LOCK?",
                "diag:latch:sel \"RF: ATTEN\"", "diag:latch:val 123");
        }

        [Fact]
        public void AnalogBus()
        {
            var mxg = Mxg("N5182B");
            // Reply keys include the sample count and period, so the parameters must be formatted
            // exactly as 10,0.5.
            io.SetReply("diag:bloc:abus:aver? 10,0.5", "1.25");
            Assert.Equal(1.25, mxg.ReadAbus("RF: DET", 10, 0.5, 0));
            Assert.Equal(1.25, mxg.ReadAbus("RF: DET", 10, 0.5, 0));
            Sent("diag:bloc:abus \"RF: DET\"", "diag:bloc:abus:aver? 10,0.5", "diag:bloc:abus:aver? 10,0.5");

            // Reset forgets the selected node, so the next read selects it again.
            mxg.Reset();
            mxg.ReadAbus("RF: DET", 10, 0.5, 0);
            Sent("*RST", "*OPC?", "diag:bloc:abus \"RF: DET\"", "diag:bloc:abus:aver? 10,0.5");

            // Calibrating a node selects it with a trailing semicolon and waits on *OPC?; the read
            // that follows reselects its own node.
            mxg.CalAbusNode("RF: VTUNE", 16, 2);
            mxg.ReadAbus("RF: DET", 10, 0.5, 0);
            Sent("diag:bloc:abus \"RF: VTUNE\";", "diag:bloc:abus:cal 16,2", "*OPC?",
                "diag:bloc:abus \"RF: DET\"", "diag:bloc:abus:aver? 10,0.5");

            io.SetReply("diag:bloc:abus:aver? 100,1", "0.5");
            Assert.False(mxg.unleveled);
            // Zeroing selects the ground reference node, so the next unleveled check reselects the
            // integrator node.
            mxg.ZeroAbusNode();
            Assert.False(mxg.unleveled);
            Sent("diag:bloc:abus \"RF: ALC_LOOP_INT\"", "diag:bloc:abus:aver? 100,1",
                "diag:bloc:abus \"RF: REF_GND\";",
                "diag:bloc:abus \"RF: ALC_LOOP_INT\"", "diag:bloc:abus:aver? 100,1");
        }
    }
}
