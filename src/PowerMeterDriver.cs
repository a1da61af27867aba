/*
 * Drives one channel of a power meter by sending SCPI-style text commands through the inherited
 * WriteDevice, QueryDevice and ReadDevice helpers. Each property setter stores its value in a
 * field and then sends the matching command, with the current channel number built into the
 * command text. Setting Channel sends nothing itself, so it has to be set before the other
 * settings for them to reach the intended channel. Calibration and zeroing clear the status, start
 * the routine, wait a fixed time and then query operation complete. Power readings parse the
 * meter's reply as an invariant-culture double.
 */
using System;
using System.Globalization;
using System.Threading;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.CalTest.MeasurementDrivers.SS.Interfaces;
using Agilent.Etms.Drivers.Interfaces;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.Etms.MeasurementDrivers.SS
{

    public class PowerMeterDriver : InstrumentBase, IPowerMeter, IPowerSensor
    {
        #region Fields
        /// <summary>
        /// Set only by the Resolution setter, from the second comma-separated field of the *IDN?
        /// reply.
        /// </summary>
        private string mModel;
        /// <summary>
        /// Inserted into every command string, so changing it redirects all later commands.
        /// </summary>
        private int mChannel = 1;
        private string mTriggerMode = "FreeRun";
        private int mResolution = 3;
        private int mReadingsPerSecond = 20;
        /// <summary>
        /// -1 stands for automatic averaging, as the NumAverages setter shows.
        /// </summary>
        private int mNumAverages = -1;
        private string mSensorRange = "Auto";
        private double mFrequency_MHz = 50;
        #endregion

        #region Ctor
        public PowerMeterDriver(IDirectIO directIO) : base(directIO)
        {
        }
        #endregion

        #region Properties
        public int Channel
        {
            get { return mChannel; }
            set { mChannel = value; }
        }

        public string TriggerMode
        {
            get { return mTriggerMode; }
            set
            {
                // The field is updated before the write, so the getter reports the new mode even
                // if the write throws. Unrecognized strings are stored, but no command is sent for
                // them.
                mTriggerMode = value;
                try
                {
                    switch (mTriggerMode)
                    {
                        case "FreeRun":		// Set Continuous Initiate Mode on
                            WriteDevice("init" + mChannel + ":cont on");
                            break;
                        case "Immediate": // Set Immediate Trigger System
                            WriteDevice("init" + mChannel + ":imm");
                            break;
                        case "WithDelay":	// Set Immediate Trigger System with Auto Delay
                            // This only turns on the automatic trigger delay and leaves the
                            // initiate mode as it was.
                            WriteDevice("trig" + mChannel + ":delay:auto on");
                            break;
                        default:
                            break;
                    }
                }
                catch
                {
                    throw new Exception("Unable to set Power Meter Trigger Mode");
                }

            }
        }

        public int Resolution
        {
            get { return mResolution; }
            set
            {
                // Send *IDN? to determine the model number
                string idn = QueryDevice("*IDN?");
                string[] return_value = idn.Split(',');
                try
                {
                    // A reply with no comma makes index 1 throw, so the model becomes "0" and the
                    // plain display command is used. For example, "X,N1914A,..." yields "N1914A".
                    mModel = return_value[1].Trim();
                }
                catch
                {
                    mModel = "0";
                }

                // Don't let resolution go above 4 digits
                mResolution = Math.Min(4, value);

                // Check if this is an N19xx model
                if (mModel.Contains("N19"))
                {
                    // Models containing N19 need the numeric subwindow in the path. With channel 2
                    // and resolution 3 this sends "display:window2:numeric2:resolution 3".
                    WriteDevice("display:window" + mChannel + ":numeric" + mChannel + ":resolution " + mResolution);
                }

                // If not, proceed as normal
                else
                {
                    WriteDevice("display:window" + mChannel + ":resolution " + mResolution);
                }
            }
        }

        public int ReadingsPerSecond
        {
            get { return mReadingsPerSecond; }
            set
            {
                mReadingsPerSecond = value;
                WriteDevice("sense" + mChannel + ":speed " + mReadingsPerSecond);
            }
        }

        public int NumAverages
        {
            get { return mNumAverages; }
            set
            {
                mNumAverages = value;
                // Only -1 selects auto averaging. Any other value, including 0 or other negatives,
                // is sent as the count.
                if (mNumAverages == -1) SetAveragingToAuto();
                else
                {
                    try
                    {
                        WriteDevice("sense" + mChannel + ":aver:count " + mNumAverages);
                    }
                    catch
                    {
                        throw new Exception("could not set number of averages on power meter");
                    }
                }
            }
        }

        public string SensorRange
        {
            get { return mSensorRange; }
            set
            {
                mSensorRange = value;
                try
                {
                    // Low maps to range 0 and High to range 1. Unknown strings are stored but send
                    // nothing.
                    switch (mSensorRange)
                    {
                        case "Auto":
                            WriteDevice("sense" + mChannel + ":pow:ac:range:auto on");
                            break;
                        case "Low":
                            WriteDevice("sense" + mChannel + ":pow:ac:range 0");
                            break;
                        case "High":
                            WriteDevice("sense" + mChannel + ":pow:ac:range 1");
                            break;
                        default:
                            break;
                    }
                }
                catch
                {
                    throw new Exception("Could not set sensor range");
                }
            }
        }

        public double Frequency_MHz
        {
            get
            {
                return mFrequency_MHz;
            }

            set
            {
                mFrequency_MHz = value;
                // The invariant culture keeps a decimal point regardless of the machine's locale,
                // so 50.5 becomes "SENSE1:FREQ 50.5 MHZ".
                WriteDevice("SENSE" + mChannel + ":FREQ " + mFrequency_MHz.ToString(CultureInfo.InvariantCulture) + " MHZ");
            }
        }

        #endregion

        #region Methods
        public void SetAveragingToAuto()
        {
            WriteDevice("sense" + mChannel + ":aver:count:auto on");
        }

        public bool CalMeter()
        {
            try
            {
                // Clear error queue
                WriteDevice("*CLS");
                // Perform calibration and wait for it to complete
                WriteDevice("CAL" + mChannel + ":AUTO ONCE");
                // A fixed 10-second wait comes before *OPC?. The reply is read only to consume it
                // and is then discarded. Any exception along the way returns false instead of
                // propagating.
                Thread.Sleep(10000);
                WriteDevice("*OPC?");
                ReadDevice();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool CalMeter(bool bypassConnectionPrompts)
        {
            // The argument is ignored, so both overloads behave the same.
            return CalMeter();
        }

        public bool ZeroMeter()
        {
            try
            {
                // Clear error queue
                WriteDevice("*CLS");
                // Perform zero and wait for it to complete
                WriteDevice("cal" + mChannel + ":zero:auto once");
                // Zeroing gets a longer fixed wait of 15 seconds. Otherwise it follows the same
                // sequence as CalMeter, and any failure likewise returns false.
                Thread.Sleep(15000);
                WriteDevice("*OPC?");
                ReadDevice();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public double ReadPower()
        {
            // The read query starts a new measurement with the settings made. FetchPower's fetc
            // query returns the last reading without starting one; MeasPower's meas query
            // reconfigures the meter first.
            WriteDevice("read" + mChannel + "?");
            return Convert.ToDouble(ReadDevice(), CultureInfo.InvariantCulture);
        }

        public double FetchPower()
        {
            WriteDevice("fetc" + mChannel + "?");
            return Convert.ToDouble(ReadDevice(), CultureInfo.InvariantCulture);
        }

        public double MeasPower()
        {
            WriteDevice("meas" + mChannel + "?");
            return Convert.ToDouble(ReadDevice(), CultureInfo.InvariantCulture);
        }

        public bool IsDualRange
        {
            get
            {
                WriteDevice("SERV:SENS" + mChannel + ":TYPE?");
                string read = ReadDevice();
                // A sensor type starting with A, B, D or H, compared case-insensitively, or
                // containing CFT, compared case-sensitively, counts as not dual range. Any other
                // reply, including an empty one, returns true.
                if (read.ToUpper().StartsWith("A") || read.ToUpper().StartsWith("B") || read.ToUpper().StartsWith("D") || read.ToUpper().StartsWith("H") || read.Contains("CFT"))
                    return false;
                else
                    return true;
            }
        }
        #endregion
    }
}
