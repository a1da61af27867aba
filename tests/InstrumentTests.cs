/*
 * Checks the instrument behaviour shared by both drivers against the simulated instrument:
 * identity parsing, timeout hand-off, error-queue reading, reset and completion polling, and raw
 * SCPI calls. Each test queues replies, calls the driver, and compares the command stream through
 * Sent, which also clears it for the next check.
 */
using System.Collections.Generic;
using Agilent.Etms.MeasurementDrivers.SS;
using Xunit;

namespace Drivers.Tests
{
    public class InstrumentTests : DriverTest
    {
        [Fact]
        public void Identify()
        {
            // Padded fields must come back trimmed, and the three properties must cost only one
            // *IDN? query.
            io.SetReply("*IDN?", "Maker, N5182B ,MY1234, B.01.50");
            var driver = new MxgAdjustmentDriver(io);

            Assert.Equal("N5182B", driver.ModelNumber);
            Assert.Equal("MY1234", driver.SerialNumber);
            Assert.Equal("B.01.50", driver.FWRev);
            Sent("*IDN?");

            // A reply with only two fields gives 0 for the missing serial and firmware.
            io.SetReply("*IDN?", "Maker,N1912A");
            var meter = new PowerMeterDriver(io);
            Assert.Equal("0", meter.SerialNumber);
            Assert.Equal("0", meter.FWRev);
        }

        [Fact]
        public void IoTimeout()
        {
            var driver = new PowerMeterDriver(io);
            // 1234.6 ms reads back as 1235, so the value is rounded to the nearest millisecond,
            // not truncated.
            io.TimeOutmSec = 1234.6;
            Assert.Equal(1235, driver.TimeOut_ms);
            driver.TimeOut_ms = 500;
            Assert.Equal(500, io.TimeOutmSec);
        }

        [Fact]
        public void Errors()
        {
            var driver = new PowerMeterDriver(io);
            driver.ClearStatus();
            Sent("*CLS");

            // The three replies cycle: GetError takes the whole first one, GetErrorText the quoted
            // part of the second, and GetErrorNumber the +0 of the third.
            io.SetReply(":SYST:ERR?", "-113,\"Undefined header\"", "-222,\"Data out of range\"", "+0,\"No error\"");
            Assert.Equal("-113,\"Undefined header\"", driver.GetError());
            Assert.Equal("\"Data out of range\"", driver.GetErrorText());
            Assert.Equal(0, driver.GetErrorNumber());
            Sent(":SYST:ERR?", ":SYST:ERR?", ":SYST:ERR?");

            // The cycle restarts here, so clearing is expected to query three times and stop at
            // the +0 reply.
            driver.ClearErrorQueue(true);
            Sent(":SYST:ERR?", ":SYST:ERR?", ":SYST:ERR?");

            // An unparseable reply counts as error 0 with empty text, so the clear stops after one
            // query, making three queries in all since the last check.
            io.SetReply(":SYST:ERR?", "garbage");
            Assert.Equal(0, driver.GetErrorNumber());
            Assert.Equal("", driver.GetErrorText());
            driver.ClearErrorQueue();
            Assert.Equal(3, io.Written.Count);
        }

        [Fact]
        public void ResetAndWait()
        {
            var driver = new PowerMeterDriver(io);
            driver.Reset();
            Sent("*RST", "*OPC?");

            Assert.True(driver.OperationComplete());
            io.TimeOutmSec = 3000;
            // The shorter wait must not leave the I/O timeout changed.
            Assert.True(driver.OperationComplete(1000));
            Assert.Equal(3000, io.TimeOutmSec);
            Sent("*OPC?", "*OPC?");
        }

        [Fact]
        public void OperationComplete_OnASilentInstrument_IsFalseAndPutsTheTimeoutBack()
        {
            // The instrument is stalled and its ID is not cached: nothing else is asked.
            io.SetReply("*OPC?");
            io.TimeOutmSec = 50;
            var driver = new PowerMeterDriver(io);

            Assert.False(driver.OperationComplete());
            var watch = System.Diagnostics.Stopwatch.StartNew();
            // The wait must last at least the 400 ms asked for, even though each read gives up
            // after 50 ms.
            Assert.False(driver.OperationComplete(400));
            Assert.InRange(watch.ElapsedMilliseconds, 400, 2000);
            Assert.Equal(50, io.TimeOutmSec);
            // The poll writes *OPC? once and only reads again.
            Sent("*OPC?", "*OPC?");
        }

        [Fact]
        public void RawScpi()
        {
            var driver = new PowerMeterDriver(io);
            driver.WriteDevice("FREQ 1 GHz");
            Sent("FREQ 1 GHz");

            io.SetReply("FREQ?", "1.5e9");
            Assert.Equal("1.5e9", driver.QueryDevice("FREQ?"));
            driver.QueryDevice("FREQ?", out double frequency);
            Assert.Equal(1.5e9, frequency);
            driver.WriteDevice("FREQ?");
            Assert.Equal("1.5e9", driver.ReadDevice());
            driver.WriteDevice("FREQ?");
            Assert.Equal(new byte[] { (byte)'1', (byte)'.' }, driver.ReadBytes(2));

            io.SetReply("POIN?", "100000");
            driver.QueryDevice("POIN?", out int points);
            Assert.Equal(100000, points);

            io.SetReply("LIST?", "1.5,-2.5");
            var list = new List<double> { 0, 0, 9 };
            // Reply values overwrite by index and the trailing 9 survives; an empty list is simply
            // filled.
            driver.QueryDevice("LIST?", ref list);
            Assert.Equal(new List<double> { 1.5, -2.5, 9 }, list);
            var empty = new List<double>();
            driver.QueryDevice("LIST?", ref empty);
            Assert.Equal(new List<double> { 1.5, -2.5 }, empty);
        }
    }
}
