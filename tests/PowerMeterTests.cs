/*
 * These tests check how the power meter driver turns property sets and calls into SCPI commands
 * for the chosen channel, using the model from `*IDN?`. They also cover model-dependent resolution
 * limits, unknown mode strings, calibrate and zero sequences, power readings and sensor range type
 * detection.
 */
using System;
using Agilent.Etms.MeasurementDrivers.SS;
using Xunit;

namespace Drivers.Tests
{
    public class PowerMeterTests : DriverTest
    {
        private PowerMeterDriver Meter(string model)
        {
            // The driver takes the model from the second comma-separated field of this reply.
            io.SetReply("*IDN?", "Maker," + model + ",SN1,FW1");
            return new PowerMeterDriver(io);
        }

        [Fact]
        public void ConfigureAChannel()
        {
            var meter = Meter("N1912A");
            meter.Channel = 2;
            meter.TriggerMode = "Immediate";
            meter.Resolution = 3;
            meter.ReadingsPerSecond = 40;
            meter.NumAverages = 16;
            meter.NumAverages = -1;
            meter.SetAveragingToAuto();
            meter.SensorRange = "Low";
            meter.Frequency_MHz = 1575.42;
            // Setting the resolution queries `*IDN?` to choose the display path. An average count
            // of -1 sends the same auto command as SetAveragingToAuto, and the range "Low" is sent
            // as 0.
            Sent("init2:imm", "*IDN?", "display:window2:numeric2:resolution 3", "sense2:speed 40",
                "sense2:aver:count 16", "sense2:aver:count:auto on", "sense2:aver:count:auto on",
                "sense2:pow:ac:range 0", "SENSE2:FREQ 1575.42 MHZ");
            // The getter returns the stored -1, not the auto state.
            Assert.Equal(-1, meter.NumAverages);
        }

        [Fact]
        public void TriggerAndResolution_OtherModelsAndUnknownModes()
        {
            var meter = Meter("E4419B");
            meter.Resolution = 6;
            // On the E4419B, a resolution of 6 is capped at 4 and the command uses the window1
            // path without a numeric part.
            Assert.Equal(4, meter.Resolution);
            meter.TriggerMode = "Sometimes";
            meter.SensorRange = "Medium";
            Sent("*IDN?", "display:window1:resolution 4");
            // Unknown trigger modes and ranges send nothing, yet TriggerMode still returns the
            // string that was set.
            Assert.Equal("Sometimes", meter.TriggerMode);

            // A reply with no model field falls back to the window1 form, and with no channel set
            // the commands use channel 1.
            io.SetReply("*IDN?", "no model");
            meter.Resolution = 2;
            meter.TriggerMode = "FreeRun";
            meter.TriggerMode = "WithDelay";
            Sent("*IDN?", "display:window1:resolution 2", "init1:cont on", "trig1:delay:auto on");
        }

        [Fact]
        public void CalibrateAndZero()
        {
            var meter = Meter("N1912A");
            // Calibrate and zero each clear status, run once and wait on `*OPC?`.
            Assert.True(meter.CalMeter(true));
            Assert.True(meter.ZeroMeter());
            Sent("*CLS", "CAL1:AUTO ONCE", "*OPC?", "*CLS", "cal1:zero:auto once", "*OPC?");
        }

        [Fact]
        public void ReadPower()
        {
            var meter = Meter("N1912A");
            io.SetReply("read1?", "-10.5");
            io.SetReply("fetc1?", "-11.25");
            io.SetReply("meas1?", "3e-2");
            Assert.Equal(-10.5, meter.ReadPower());
            Assert.Equal(-11.25, meter.FetchPower());
            Assert.Equal(0.03, meter.MeasPower());
            Sent("read1?", "fetc1?", "meas1?");

            io.SetReply("read1?", "N/A");
            // A non-numeric reading surfaces as a FormatException.
            Assert.Throws<FormatException>(() => meter.ReadPower());
        }

        [Fact]
        public void SensorRangeType()
        {
            var meter = Meter("N1912A");
            io.SetReply("SERV:SENS1:TYPE?", "E4412A", "h8481", "N8487CFT", "");
            // Each read of IsDualRange sends a new query and takes the next reply in order.
            Assert.True(meter.IsDualRange);
            Assert.False(meter.IsDualRange);
            Assert.False(meter.IsDualRange);
            Assert.True(meter.IsDualRange);
        }
    }
}
