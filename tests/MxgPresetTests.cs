using Xunit;

namespace Drivers.Tests
{
    // The presets wait for real (about 23 s), so they stand in a class of their own and run
    // beside the other classes.
    public class MxgPresetTests : DriverTest
    {
        [Fact]
        public void Presets()
        {
            var mxg = Mxg("N5182B");
            io.SetReply("diag:bloc:abus:aver? 1,1", "0.5");
            mxg.ReadAbus("RF: DET", 1, 1, 0);
            mxg.Reset();
            Sent("diag:bloc:abus \"RF: DET\"", "diag:bloc:abus:aver? 1,1", "*RST", "*OPC?");

            mxg.HardPreset();
            Sent("SERV:PRODUCTION:HPUP");

            io.TimeOutmSec = 3000;
            mxg.ReadAbus("RF: DET", 1, 1, 0);
            mxg.PowerOnPreset();
            Assert.Equal(3000, io.TimeOutmSec);
            mxg.ReadAbus("RF: DET", 1, 1, 0);
            Sent("diag:bloc:abus \"RF: DET\"", "diag:bloc:abus:aver? 1,1",
                "SYST:PON:TYPE PRESET", "SYST:PRES:TYPE NORMAL", "SERV:PRODUCTION:PUP", "*OPC?",
                "diag:bloc:abus \"RF: DET\"", "diag:bloc:abus:aver? 1,1");
        }
    }
}
