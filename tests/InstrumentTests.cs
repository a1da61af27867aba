using System.Linq;
using Agilent.Etms.MeasurementDrivers.SS;
using Stubs;
using Xunit;

namespace Drivers.Tests
{
    public class InstrumentTests
    {
        private readonly SimulatedInstrument io = new SimulatedInstrument();

        [Fact]
        public void Job01_Identify()
        {
            io.SetReply("*IDN?", "Maker, N5182B ,MY1234, B.01.50");
            var driver = new MxgAdjustmentDriver(io);

            Assert.Equal("N5182B", driver.ModelNumber);
            Assert.Equal("MY1234", driver.SerialNumber);
            Assert.Equal("B.01.50", driver.FWRev);
            Assert.Single(io.Written, "*IDN?");

            var shortIdn = new SimulatedInstrument();
            shortIdn.SetReply("*IDN?", "Maker,N5182B");
            Assert.Equal("0", new MxgAdjustmentDriver(shortIdn).SerialNumber);
        }
    }
}
