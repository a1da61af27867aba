/*
 * These tests drive an MXG adjustment driver against a scripted fake instrument and check which
 * SCPI commands it sends and how it reads the replies. They cover cal arrays (listing, sizing,
 * reading, writing, storing and bounds checks), module header data, definite-length block
 * transfers, Hermes latch and FPGA commands, and user flatness points. Each test sets replies on
 * `io` before the call that needs them, then compares `io.Written` with the expected command
 * sequence through `Sent`. Clearing `io.Written` between stages makes each later `Sent` check only
 * the commands issued after the clear.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.SS;
using Xunit;

namespace Drivers.Tests
{
    public class MxgCalAndDataTests : DriverTest
    {
        // Two cal arrays: "RF: ALC" of the given size, and a chain index of two chains.
        private MxgAdjustmentDriver WithCalArrays(string model, string chainIndex, int alcSize)
        {
            io.SetReply("SERV:PROD:CAL:COUNT?", "2");
            io.SetReply("SERV:PROD:CAL:LIST?", "RF: ALC", chainIndex);
            io.SetReply("SERV:PROD:CAL:SIZE? 'RF: ALC'", alcSize.ToString());
            io.SetReply("SERV:PROD:CAL:SIZE? '" + chainIndex + "'", "2");
            // Each ALC index i answers i*10, so a size of 4 reads back as 0, 10, 20, 30, which
            // shows both the values and their order.
            for (int i = 0; i < alcSize; i++)
                io.SetReply("SERV:PRODUCTION:CAL? 'RF: ALC'," + i, (i * 10).ToString());
            return Mxg(model);
        }

        [Fact]
        public void CalArrays()
        {
            var mxg = WithCalArrays("N5182B", "RF: RF CHAIN INDEX", 4);
            Assert.Equal(new List<string> { "RF: ALC", "RF: RF CHAIN INDEX" }, mxg.CalArrayNames());
            // Listing queries the count and then the list, and then re-lists before asking the
            // size of each name.
            Sent("SERV:PROD:CAL:COUNT?", "SERV:PROD:CAL:LIST", "SERV:PROD:CAL:LIST?", "SERV:PROD:CAL:SIZE? 'RF: ALC'",
                "SERV:PROD:CAL:LIST?", "SERV:PROD:CAL:SIZE? 'RF: RF CHAIN INDEX'");
            Assert.Equal(4, mxg.GetCalArraySize("RF: ALC"));
            Assert.Equal(new List<double> { 0, 10, 20, 30 }, mxg.GetCalArray("RF: ALC"));
            Assert.Equal(30, mxg.ReadCal("RF: ALC", 3));
            // The two-chain index splits the four ALC values into rows of two: {0,10} and {20,30}.
            Assert.Equal(new[] { 0.0, 10 }, mxg.GetTwoDimCalArray("RF: ALC")[0]);
            Assert.Equal(new[] { 20.0, 30 }, mxg.GetTwoDimCalArray("RF: ALC")[1]);
            io.Written.Clear();

            mxg.WriteCal("RF: ALC", 3, 1.5);
            mxg.WriteCalArray("RF: ALC", new List<double> { 1, 2 });
            // A single WriteCal sends one command with no `*OPC?`, while the list form writes
            // index 0 upward and ends with one `*OPC?`.
            Sent(":SERV:PRODUCTION:CAL 'RF: ALC',3,1.5", ":SERV:PRODUCTION:CAL 'RF: ALC',0,1",
                ":SERV:PRODUCTION:CAL 'RF: ALC',1,2", "*OPC?");
            mxg.WriteCalArray("RF: ALC", new List<List<double>> { new List<double> { 1, 2 }, new List<double> { 3, 4 } });
            // The nested list is written row by row as one flat run of indices 0 to 3, followed by
            // `*OPC?` and a flush.
            Sent(":SERV:PRODUCTION:CAL 'RF: ALC',0,1", ":SERV:PRODUCTION:CAL 'RF: ALC',1,2",
                ":SERV:PRODUCTION:CAL 'RF: ALC',2,3", ":SERV:PRODUCTION:CAL 'RF: ALC',3,4", "*OPC?", "SERVice:CALibrate:FLUS\n");
            mxg.InitAndWriteCalArray("RF: ALC", new List<double> { 7, 7 }, -1);
            // The -1 fill value goes to every index instead of the given 7s.
            Sent(":SERV:PRODUCTION:CAL 'RF: ALC',0,-1", ":SERV:PRODUCTION:CAL 'RF: ALC',1,-1");

            mxg.SetCalArraySize("RF: ALC", 8);
            mxg.StoreCal("RF: ALC");
            mxg.StoreCalToEeprom();
            mxg.FlushCal();
            mxg.BackupCals();
            mxg.RestoreCals();
            mxg.RefreshCals();
            mxg.RestoreCalArray("RF: ALC");
            // Each maintenance call sends one command, and they are sent in the order of the
            // calls.
            Sent("SERV:PROD:CAL:SIZE \"RF: ALC\", 8", "SERV:PRODUCTION:CAL:STORE \"RF: ALC\"", "SERV:CAL:SOUR:WRIT:EEPR:CAL",
                "SERVice:CALibrate:FLUS\n", "SERVice:CALibrate:BACKup", "SERVice:CALibrate:RESTore",
                "SERVice:CALibrate:REFResh", "SERVice:CALibrate:SOURce:CAL:ARRay:RESTore");
        }

        [Fact]
        public void WriteCalAndReadCal_CheckTheArrayAndIndexBeforeSending()
        {
            var mxg = WithCalArrays("N5182B", "RF: RF CHAIN INDEX", 4);
            // An unknown array name or an index outside 0..size-1 throws before any command is
            // written, and resizing an unknown name sends nothing.
            Assert.Throws<Exception>(() => mxg.WriteCal("RF: NONE", 0, 1));
            io.Written.Clear();
            Assert.Throws<Exception>(() => mxg.ReadCal("RF: NONE", 0));
            Assert.Throws<Exception>(() => mxg.WriteCal("RF: ALC", 4, 1));
            Assert.Throws<Exception>(() => mxg.ReadCal("RF: ALC", -1));
            mxg.SetCalArraySize("RF: NONE", 8);
            Sent();

            // After resizing to 5, index 4 becomes valid, so the bound follows the size the driver
            // last set.
            mxg.SetCalArraySize("RF: ALC", 5);
            mxg.WriteCal("RF: ALC", 4, 1);
            Sent("SERV:PROD:CAL:SIZE \"RF: ALC\", 5", ":SERV:PRODUCTION:CAL 'RF: ALC',4,1");
        }

        [Fact]
        public void GetTwoDimCalArray_DropsAPartialRow_AndCountsMicrowaveChains()
        {
            // Five values over two chains give two full rows of two, so index 4 is never read. The
            // N5183A asks for the size of the microwave chain index, using double quotes.
            var mxg = WithCalArrays("N5183A", "MW: RF CHAIN INDEX", 5);
            var table = mxg.GetTwoDimCalArray("RF: ALC");
            Assert.Equal(2, table.Count);
            Assert.Equal(new[] { 20.0, 30 }, table[1]);
            Assert.DoesNotContain(":SERV:PRODUCTION:CAL? 'RF: ALC',4", io.Written);
            Assert.Contains("SERV:PROD:CAL:SIZE? \"MW: RF CHAIN INDEX\"", io.Written);
        }

        [Fact]
        public void ModuleData()
        {
            var mxg = Mxg("N5182B");
            // Each card reply is a quoted comma list whose fields are read as hwid, part number,
            // serial, VUF and revision. Digital maps to "BB" and EXT maps to "UPC".
            io.SetReply("serv:prod:card:data? \"RF\"", "\"3,P1234,SN9,VUF1,REV2\"");
            io.SetReply("serv:prod:card:data? \"BB\"", "\"5,P55,SN5,VUF5,REV5\"");
            io.SetReply("serv:prod:card:data? \"UPC\"", "\"8,P88,SN8,VUF8,REV8\"");
            io.SetReply("FREQ:EXT:HWID?", "EXT-7");
            Assert.Equal("P1234", mxg.ModulePartNumber(MxgBoardNameEnum.RF));
            Assert.Equal("SN9", mxg.ModuleSerialNumber(MxgBoardNameEnum.RF));
            Assert.Equal("VUF1", mxg.ModuleVuf(MxgBoardNameEnum.RF));
            Assert.Equal("3", mxg.ModuleHwid(MxgBoardNameEnum.RF));
            Assert.Equal("REV2", mxg.ModuleOfRev(MxgBoardNameEnum.RF));
            Assert.Equal("P55", mxg.ModulePartNumber(MxgBoardNameEnum.Digital));
            // For EXT, the part number comes from the UPC card data, but the hwid comes from its
            // own `FREQ:EXT:HWID?` query.
            Assert.Equal("P88", mxg.ModulePartNumber(MxgBoardNameEnum.EXT));
            Assert.Equal("EXT-7", mxg.ModuleHwid(MxgBoardNameEnum.EXT));

            // MW has no reply set, and the short timeout keeps the failing read quick. The error
            // names the board's short name.
            io.TimeOutmSec = 10;
            var error = Assert.Throws<Exception>(() => mxg.ModuleVuf(MxgBoardNameEnum.Microwave));
            Assert.Equal("problem during read of \"MW\" header info.", error.Message);
        }

        [Fact]
        public void BlockIo()
        {
            var mxg = Mxg("N5182B");
            mxg.WriteScpiBlock("MEM:DATA \"W1\",", Encoding.ASCII.GetBytes("hello"), false);
            mxg.WriteScpiBlock("CMD", Encoding.ASCII.GetBytes("0123456789AB"), true);
            // Blocks use the definite-length form `#`, digit count, byte count, data: "hello"
            // gives #15 and 12 bytes give #212. The flag adds a trailing newline.
            Sent("MEM:DATA \"W1\", #15hello", "CMD #2120123456789AB\n");

            // The first reply is a valid block. The second lacks the leading `#`, so the second
            // read throws.
            io.SetReply("MEM:DATA? \"W1\"", "#15hello", "5hello");
            mxg.WriteDevice("MEM:DATA? \"W1\"");
            Assert.Equal("hello", Encoding.ASCII.GetString(mxg.ReadScpiBlock()));
            mxg.WriteDevice("MEM:DATA? \"W1\"");
            Assert.Equal("Block data read not recognized.", Assert.Throws<Exception>(() => mxg.ReadScpiBlock()).Message);
        }

        [Fact]
        public void HermesLatches()
        {
            var mxg = Mxg("N5182B");
            mxg.WriteHermesLatch("FX: FX_FPGA_VERSION", 255.7);
            mxg.WriteHermesLatch("FX: FX_SLOTID", 1);
            mxg.WriteHermesLatch("BB: VERSION", 2);
            // Each latch name selects a component type and a hex address. The value goes out as
            // eight hex digits, with 255.7 sent as 000000FF.
            Sent(":diag:ext:comp:type BBFX", "diag:ext:latch \"100\", \"000000FF\"",
                ":diag:ext:comp:type UONE", "diag:ext:latch \"5C\", \"00000001\"",
                ":diag:ext:comp:type BBSX", "diag:ext:latch \"1F\", \"00000002\"");

            io.SetReply("diag:ext:latch? \"1F\"", "FFFF");
            // The reply is parsed as hex, so FFFF reads as 65535.
            Assert.Equal(65535, mxg.ReadHermesLatch("BB: VERSION"));
            io.Written.Clear();

            mxg.programHermesFpga(1, "fx.bit");
            mxg.programHermesFpga(2, Encoding.ASCII.GetBytes("AB"));
            // Position 1 selects BBFX and position 2 selects BBSX. A file name goes to the fpga
            // command, while bytes go out as a block to the boot command.
            Sent(":diag:ext:comp:type BBFX", ":diag:ext:comp:fpga \"fx.bit\"",
                ":diag:ext:comp:type BBSX", ":diag:ext:comp:boot #12AB\n");
        }

        [Fact]
        public void Hermes_BadPositionUnknownNameAndUnparsableReply()
        {
            var mxg = Mxg("N5182B");
            // A position other than 1 or 2 throws before anything is sent.
            Assert.Throws<ArgumentOutOfRangeException>(() => mxg.programHermesFpga(3, "fx.bit"));
            Sent();

            // An unknown name under "BB:" still selects BBSX and writes to address 0.
            mxg.WriteHermesLatch("BB: NO_SUCH_LATCH", 1);
            Sent(":diag:ext:comp:type BBSX", "diag:ext:latch \"0\", \"00000001\"");

            // A reply that is not hex reads as 0 rather than throwing.
            io.SetReply("diag:ext:latch? \"1F\"", "zz");
            Assert.Equal(0, mxg.ReadHermesLatch("BB: VERSION"));
        }

        [Fact]
        public void UserFlatness()
        {
            var mxg = Mxg("N5182B");
            mxg.numUserFlatnessPoints = 3;
            mxg.FlatnessCalPair(1e9, 0.25);
            // Setting the point count sends `POIN` at once, and the pair frequency is written
            // without exponent notation.
            Sent(":CORR:FLAT:POIN 3", ":CORR:FLAT:PAIR 1000000000,0.25");

            io.SetReply(":CORR:FLAT:POIN?", "3");
            io.SetReply(":CORR:FLAT:FREQ? 2", "1.5E9");
            // Reading the count queries the instrument instead of returning the value set earlier.
            Assert.Equal(3, mxg.numUserFlatnessPoints);
            Assert.Equal(1.5e9, mxg.getFlatnessCalFreq(2));
        }
    }
}
