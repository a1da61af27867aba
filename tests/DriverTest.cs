using Agilent.Etms.MeasurementDrivers.SS;
using Stubs;
using Xunit;

namespace Drivers.Tests
{
    /// <summary>
    /// A fresh stand-in instrument for each test, and the checks on what reached it.
    /// </summary>
    public abstract class DriverTest
    {
        protected readonly SimulatedInstrument io = new SimulatedInstrument();

        // A signal-generator driver whose *IDN? has already been asked.
        protected MxgAdjustmentDriver Mxg(string model)
        {
            io.SetReply("*IDN?", "Maker," + model + ",SN1,FW1");
            var driver = new MxgAdjustmentDriver(io);
            _ = driver.ModelNumber;
            io.Written.Clear();
            return driver;
        }

        // The commands written since the last check, in order.
        protected void Sent(params string[] commands)
        {
            Assert.Equal(commands, io.Written);
            io.Written.Clear();
        }
    }
}
