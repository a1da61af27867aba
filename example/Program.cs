/*
 * Wires a signal-generator driver and a power-meter driver to two simulated instruments, loads
 * each with canned replies, then runs a short session and prints the results. Each SetReply call
 * ties a query to its answers, and the drivers write queries and read back whatever was set.
 * Written collects every write, and it is printed last so the exact command stream can be checked
 * against the replies.
 */
using System;
using Agilent.CalTest.MeasurementDrivers.SS.Interfaces;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.SS;
using Stubs;

namespace Example
{
    /// <summary>
    /// A station program's part: drives a signal generator and a power meter, each on a
    /// stand-in instrument whose replies are set here, and prints what the drivers make of them.
    /// </summary>
    public class Program
    {
        public static void Main()
        {
            var generatorIO = new SimulatedInstrument();
            generatorIO.SetReply("*IDN?", "Maker,N5182B,MY00000001,B.01.50");
            generatorIO.SetReply("SERV:PROD:CAL:COUNT?", "2");
            // The two names are separate replies handed out in turn, one per LIST? query, not one
            // comma-separated reply; a third query would start over with the first name.
            generatorIO.SetReply("SERV:PROD:CAL:LIST?", "RF: ALC LEVEL", "RF: ATTEN");
            // The single quotes still match a query sent with double quotes, since replies are
            // keyed with quote kinds folded together.
            generatorIO.SetReply("SERV:PROD:CAL:SIZE? 'RF: ALC LEVEL'", "3");
            generatorIO.SetReply("SERV:PROD:CAL:SIZE? 'RF: ATTEN'", "28");
            // Only the three ALC LEVEL elements have replies; a read for any RF: ATTEN element
            // would find nothing pending, wait out the timeout and throw.
            generatorIO.SetReply("SERV:PRODUCTION:CAL? 'RF: ALC LEVEL',0", "-0.125");
            generatorIO.SetReply("SERV:PRODUCTION:CAL? 'RF: ALC LEVEL',1", "0.25");
            generatorIO.SetReply("SERV:PRODUCTION:CAL? 'RF: ALC LEVEL',2", "0.5");

            var meterIO = new SimulatedInstrument();
            meterIO.SetReply("read1?", "-10.37");

            IMxgAdjustment generator = new MxgAdjustmentDriver(generatorIO);
            IPowerMeter meter = new PowerMeterDriver(meterIO);

            Console.WriteLine("Generator: model {0}, serial {1}, firmware {2}",
                generator.ModelNumber, generator.SerialNumber, generator.FWRev);
            generator.Frequency_MHz = 1000;
            generator.Amplitude_dBm = -10;
            foreach (string name in generator.CalArrayNames())
                Console.WriteLine("Cal array \"{0}\": {1} elements", name, generator.GetCalArraySize(name));
            Console.WriteLine("Cal array \"RF: ALC LEVEL\" holds {0}", string.Join(", ", generator.GetCalArray("RF: ALC LEVEL")));

            ((IPowerSensor)meter).Frequency_MHz = 1000;
            Console.WriteLine("Meter reads {0} dBm", meter.ReadPower());

            Console.WriteLine();
            Console.WriteLine("Commands the generator received:");
            generatorIO.Written.ForEach(command => Console.WriteLine("  " + command));
            Console.WriteLine("Commands the meter received:");
            meterIO.Written.ForEach(command => Console.WriteLine("  " + command));
        }
    }
}
