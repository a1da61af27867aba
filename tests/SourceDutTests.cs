/*
 * These tests check the base source driver: parsing the options reply, local storage of settings
 * that send no commands, and the power-on preset sequence. Settings such as amplitude, frequency
 * and vernier are only stored and read back.
 */
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.SS;
using Xunit;

namespace Drivers.Tests
{
    public class SourceDutTests : DriverTest
    {
        [Fact]
        public void Options()
        {
            io.SetReply("diag:info:opt?", "\"506, UNZ,1EA\"");
            var source = new SourceDutBase(io);

            // The options reply is split on commas and trimmed. OptionPresent matches whole tokens
            // only and is case-sensitive, so "unz" and "50" are not found.
            Assert.Equal(new[] { "506", "UNZ", "1EA" }, source.Options);
            Assert.True(source.OptionPresent("UNZ"));
            Assert.False(source.OptionPresent("unz"));
            Assert.False(source.OptionPresent("50"));
            Assert.Equal("\"506, UNZ,1EA\"", source.GetOptionString());
            Assert.Equal("\"506, UNZ,1EA\"", source.GetOptionString());
            // The constructor queries the options in lower case, and the two GetOptionString calls
            // produce only one upper-case query.
            Sent("diag:info:opt?", "DIAG:INFO:OPT?");
        }

        [Fact]
        public void LocalSettings()
        {
            var source = new SourceDutBase(io);
            source.Amplitude_dBm = -10.5;
            source.Frequency_MHz = 1000;
            source.ModulationState = true;
            source.RFState = true;
            source.SetVernier(VernierLevelEnum.High);

            Assert.Equal(-10.5, source.Amplitude_dBm);
            Assert.Equal(1000, source.Frequency_MHz);
            Assert.True(source.ModulationState);
            Assert.True(source.RFState);
            // GetVernier returns the stored level whatever argument it is given.
            Assert.Equal((int)VernierLevelEnum.High, source.GetVernier(VernierLevelEnum.Low));
            Assert.Equal(0, source.MinFrequency_MHz);
            Assert.Equal(0, source.MaxFrequency_MHz);
            Assert.Empty(io.Written);
        }

        [Fact]
        public void PowerOnPreset()
        {
            var source = new SourceDutBase(io);
            io.TimeOutmSec = 3000;
            source.PowerOnPreset();
            Sent("SYST:PON:TYPE PRESET", "SYST:PRES:TYPE NORMAL", "SERV:PRODUCTION:PUP", "*OPC?");
            // The preset leaves the caller's 3000 ms timeout in place afterwards.
            Assert.Equal(3000, io.TimeOutmSec);
        }
    }
}
