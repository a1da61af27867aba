/*
 * Controls a signal source instrument for production adjustment. It sends SCPI text through the
 * base class's WriteDevice, ReadDevice and QueryDevice, and sends raw bytes through DirectIO for
 * block transfers. Most properties map one to one onto instrument settings: they convert MHz to
 * Hz, map booleans to 1/0 (some inverted), and query the instrument on each read except for a few
 * cached values. SelectLatch and ReadAbus keep the last latch and bus node they selected and
 * resend a selection only when the name changes; Reset and PowerOnPreset clear the node cache.
 * Single calibration-element reads and writes are checked against a name-to-size table loaded on
 * first use. Model strings and the RF card header choose between microwave and RF latch, node and
 * array names.
 */
namespace Agilent.Etms.MeasurementDrivers.SS
{
#region Namespaces and Enumerations
using System;
using System.Collections.Generic;
using Agilent.Etms.Drivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Apa.MfgTools.MfgUtils;
using System.ComponentModel;
using System.Threading;
using System.Globalization;
using System.Text;
#endregion

    /// <summary>
    /// Only implementation of Adjustments Interface so far.
    /// </summary>
    public class MxgAdjustmentDriver : SourceDutBase, IMxgAdjustment
    {
        /// <summary>
        /// Name last sent in a latch select command. SelectLatch skips the select when the
        /// requested name matches it. Only SelectLatch and the three lock methods assign it, and it
        /// starts empty, so the first nonempty name is always selected.
        /// </summary>
        private string mLastAccessedLatchName = "";

        /// <summary>
        /// The directIO handle goes to the base class; WriteScpiBlock and ReadScpiBlock use it
        /// through DirectIO for raw byte transfers that bypass the text write and read calls.
        /// </summary>
        public MxgAdjustmentDriver(IDirectIO directIO):base(directIO)
        {
        }

        #region IInstrument Members
        /// <summary>
        /// Returns true with no I/O, as CloseComInterface does; HardPreset calls both around its
        /// power-up wait and throws only when this returns false.
        /// </summary>
        public bool ReOpenComInterface(int timeout_sec)
        {
            return true;
        }

        public bool CloseComInterface()
        {
            return true;
        }
        #endregion

        #region IMxgAdjustment Members

        #region string options
        /// <summary>
        /// Controls the automatic attenuator hold state.<br/>
        /// True = ALC Hold ON
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AlcHold
        {
            get
            {
                // Reads the same auto-attenuation node that AttenHoldState uses; only a reply of
                // exactly "0" (auto off) reads as hold on, and any other reply reads as hold off.
                WriteDevice(":POW:ATT:AUTO?");
                return ReadDevice() == "0";
            }
            set
            {
                // Hold means automatic attenuation is off, so true sends AUTO 0, as AttenHoldState
                // does on the same SCPI node.
                if (value == true)
                    WriteDevice(":POW:ATT:AUTO 0");
                else
                    WriteDevice(":POW:ATT:AUTO 1");
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IQModDCBias
        {
            get
            {
                throw new Exception("feature not implemented");
            }
            set
            {
                throw new Exception("feature not implemented");
            }
        }
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double IQRunTimeScaling
        {
            get
            {
                throw new Exception("feature not implemented");
            }
            set
            {
                throw new Exception("feature not implemented");
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double BBFreqOffset
        {
            get
            {
                throw new Exception("feature not implemented");
            }
            set
            {
                // Only the setter talks to the instrument: the value is formatted with the
                // invariant culture and sent with no unit suffix, unlike BaseBandFreqOffsetMHz,
                // which appends MHz.
                WriteDevice(string.Format(CultureInfo.InvariantCulture, "SERVice:PRODuction:CALibrate:SOURce:FREQuency:OFFSet {0}", value));
            }
        }


        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IQAttenEnum IQAttenState
        {
            get
            {
                WriteDevice("dm:mod:att:auto?");
                // A reply of exactly "1" maps to Auto_Coupled; every other reply, including "0" or
                // an error text, maps to Uncoupled.
                return ReadDevice() == "1" ? IQAttenEnum.Auto_Coupled : IQAttenEnum.Uncoupled;
            }
            set
            {
                // Auto_Coupled sends on; every other enum value sends off.
                if (value == IQAttenEnum.Auto_Coupled)
                    WriteDevice("dm:mod:att:auto on");
                else
                    WriteDevice("dm:mod:att:auto off");
            }
        }
        

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double IQAtten
        {
            get
            {
                throw new Exception("feature not implemented");
            }
            set
            {
                throw new Exception("feature not implemented");
            }
        }

        #endregion
        
        #region One to One SCPI
        /// <summary>
        /// Last frequency written through the Frequency_MHz setter, in MHz. Nothing here refreshes
        /// it from the instrument, and GetVernier passes it to GetMaxSpecPower for the Max level.
        /// </summary>
        protected double mFrequency_MHz;
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override double Frequency_MHz
        {
            get
            {
                // The instrument replies in Hz, so dividing by 1e6 gives MHz; a reply of 2.4e9
                // returns 2400. The invariant culture makes a dot decimal separator parse on any
                // machine locale.
                string response = QueryDevice("SOURce:FREQuency?");
                return Convert.ToDouble(response, CultureInfo.InvariantCulture) / 1e6;
            }
            set
            {
                // MHz is converted to Hz before sending: 1000.5 becomes 1000500000, written with
                // the invariant culture so no locale comma can appear in the command. The cache is
                // set only after the write call returns, so a throwing write leaves the old value.
                double f = value * 1e6;
                WriteDevice(string.Format(CultureInfo.InvariantCulture, ":SOURce:FREQuency {0}", f));
                mFrequency_MHz = value;
            }
        }

        /// <summary>
        /// Last amplitude written through the setter, including by SetVernier; the getter does not
        /// use it and queries the instrument instead.
        /// </summary>
        protected double mAmplitude_dBm;
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override double Amplitude_dBm
        {
            get
            {
                return Convert.ToDouble(QueryDevice("source:pow?"), CultureInfo.InvariantCulture);
            }
            set
            {
                // The unit dbm is appended explicitly, and the getter parses the plain reply of
                // source:pow? as dBm.
                WriteDevice(string.Format(CultureInfo.InvariantCulture, "source:pow {0} dbm", value));
                mAmplitude_dBm = value;
            }
        }

        public override double MaxFrequency_MHz
        {
            get
            {
                // Zero marks the limit as not yet read. The first access queries the maximum
                // center frequency and caches it in MHz (a reply of 6e9 caches 6000); later
                // accesses return the cache. A real reply of zero would be queried again on every
                // access.
                if (mFrequencyMax_MHz == 0)
                {
                    string response = QueryDevice(":SOURce:FREQuency:CENTer? MAX");
                    mFrequencyMax_MHz = Convert.ToDouble(response, CultureInfo.InvariantCulture) / 1e6;
                }
                return mFrequencyMax_MHz;
            }
        }

        public override double MinFrequency_MHz
        {
            get
            {
                // Same lazy caching as MaxFrequency_MHz, querying the minimum instead; neither
                // cache is touched by Reset or the presets in this class.
                if (mFrequencyMin_MHz == 0)
                {
                    string response = QueryDevice(":SOURce:FREQuency:CENTer? MIN");
                    mFrequencyMin_MHz = Convert.ToDouble(response, CultureInfo.InvariantCulture) / 1e6;
                }
                return mFrequencyMin_MHz;
            }
        }




        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDigital
        {
            get
            {
                // True only when ModelNumber equals one of four exact model strings, with a
                // case-sensitive whole-string match, so a suffixed model string does not count.
                // DigModState uses this to decide whether to send its commands at all.
                return (ModelNumber == "N5182B" || ModelNumber == "N5182N" || ModelNumber == "N5172B" || ModelNumber == "N5166B");
            }
        }



        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSingleLoop
        {
            get
            {
                // Takes the first comma-separated field of the RF card header, the same field
                // ModuleHwid returns for the RF board, and parses it as an integer. Types 2, 3 and
                // 6 count as single loop. A non-numeric field throws from Convert.ToInt32, and
                // every access queries the card again.
                int sourceType = Convert.ToInt32(ReturnModuleHeaderInfo("RF")[0]);

                if (sourceType == 2 || sourceType == 3 || sourceType == 6)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsTripleLoop
        {
            get
            {
                // Plain negation, so any card type other than 2, 3 and 6, including unknown ones,
                // counts as triple loop.
                return !IsSingleLoop;
            }
        }

        public bool IsuWave
        {
            get
            {
                // Substring tests against two model prefixes select the microwave branch.
                // GetTwoDimCalArray, unleveled, SetALCSpeedUp and SetAtten use this to choose MW
                // or RF latch, node and array names.
                if (ModelNumber.Contains("N5183") || ModelNumber.Contains("N5173"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ArbRunTimeScalingPercent
        {
            get
            {
                // The percentage is passed through unscaled in both directions, unlike the MHz
                // properties below.
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Query Arb Run Time Scaling factor in %");
                return Convert.ToDouble(QueryDevice(":RAD:ARB:RSCALING?"), CultureInfo.InvariantCulture);
            }
            set
            {
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Set Arb Run Time Scaling factor in %");
                WriteDevice(string.Format(CultureInfo.InvariantCulture, ":RAD:ARB:RSCALING {0}", value));
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MxgRfSrcArbState DualArbState
        {
            get
            {
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Query status of Dual Arb waveform play back state");
                string responseString = QueryDevice(":RAD:ARB:STAT?");

                // The reply is tested for the character 0 before 1, so any reply containing a 0
                // reads as Off. Only a reply that has a 1 and no 0 reads as On, and anything else
                // yields Undefined.
                if (responseString.Contains("0"))
                {
                    return MxgRfSrcArbState.Off;
                }
                else if (responseString.Contains("1"))
                {
                    return MxgRfSrcArbState.On;
                }
                return MxgRfSrcArbState.Undefined;
            }
            set
            {
                // Only Off sends OFF; On, Undefined and any other value fall to the default and
                // send ON.
                string State = "ON";
                switch (value)
                {
                    case MxgRfSrcArbState.Off:
                        State = "OFF";
                        break;
                    default:
                        break;

                }
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Set state of Dual Arb waveform play back state");
                WriteDevice(":RAD:ARB:STAT " + State);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double BaseBandFreqOffsetMHz
        {
            get
            {
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Query source for its baseband frequency offset in MHz.");
                // The reply is in Hz and is divided by 1e6, so 2500000 returns 2.5.
                return Convert.ToDouble(QueryDevice(":RAD:ARB:BAS:FREQ:OFFSET?"), CultureInfo.InvariantCulture) / 1.0e6;
            }
            set
            {
                string units = "MHz";
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Set baseband frequency offset value in MHz.");
                // The setter appends an explicit MHz unit instead of converting, so 2.5 sends
                // ":RAD:ARB:BAS:FREQ:OFFSET 2.5 MHz". Getter and setter therefore both work in MHz
                // even though the instrument replies in Hz.
                WriteDevice(string.Format(CultureInfo.InvariantCulture, ":RAD:ARB:BAS:FREQ:OFFSET {0} {1}", value, units));
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MxgRfSrcSpitfireIQModBias IQModBias
        {
            // Write-only, with no getter. Off sends OFF to the ALC search bias node, and every
            // other value sends ON.
            set
            {
                string State = "ON";
                switch (value)
                {
                    case MxgRfSrcSpitfireIQModBias.Off:
                        State = "OFF";
                        break;
                    default:
                        break;

                }
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Set DC bias to Spitfire IQ modulator");
                WriteDevice("DIAG:POW:ALC:SEARCH:BIAS " + State);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double ArbClockRateMHz
        {
            get
            {
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Query source for for current Arb clock rate in MHz.");
                // Same Hz-to-MHz pattern as BaseBandFreqOffsetMHz, for the :RAD:DMOD:ARB clock
                // node; DualArbSampleClockRateMHz below uses the :RAD:ARB node instead.
                return Convert.ToDouble(QueryDevice(":RAD:DMOD:ARB:SCLOCK:RATE?"), CultureInfo.InvariantCulture) / 1.0e6;
            }
            set
            {
                string units = "MHz";
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Set Arb clock rate in MHz.");
                WriteDevice(string.Format(CultureInfo.InvariantCulture, ":RAD:DMOD:ARB:SCLOCK:RATE {0} {1}", value, units));
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double DualArbSampleClockRateMHz
        {
            get
            {
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Query source for for current Dual Arb Sample clock rate in MHz.");
                return Convert.ToDouble(QueryDevice(":RAD:ARB:SCLOCK:RATE?"), CultureInfo.InvariantCulture) / 1.0e6;
            }
            set
            {
                string units = "MHz";
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Set Dual Arb sample clock rate in MHz.");
                WriteDevice(string.Format(CultureInfo.InvariantCulture, ":RAD:ARB:SCLOCK:RATE {0} {1}", value, units));
            }
        }

        public void WriteLatch(string latchName, string value)
        {
            // The text is parsed with the invariant culture, so "0.5" works on any locale. It is
            // then written through the double overload, which derived classes can override.
            WriteLatch(latchName, Convert.ToDouble(value, CultureInfo.InvariantCulture));
        }

        public virtual void WriteLatch(string latchName, double value)
        {
            // diag:latch:val names no latch, so the value goes to whichever latch the instrument
            // has selected; SelectLatch makes sure that is this one and skips the select when it
            // already is.
            SelectLatch(latchName);
            WriteDevice(string.Format(CultureInfo.InvariantCulture, "diag:latch:val {0}", value));
        }

        // if not already the selected latch, then make it the selected latch.
        // bandaid to hide the fact that sometimes we needed to check it first, and
        // that it didn't happen in all cases.
        private void SelectLatch(string latchName)
        {
            // CompareTo compares under the current culture; a nonzero result means a different
            // name, so the select is sent and the cache updated. A selection changed outside these
            // methods, for example by a raw WriteDevice, leaves the cache stale and the next value
            // goes to the previously cached latch.
            if (latchName.CompareTo(mLastAccessedLatchName) != 0)
            {
                WriteDevice(string.Format("diag:latch:sel \"{0}\"", latchName));
                mLastAccessedLatchName = latchName;
            }
        }

        public virtual double ReadLatch(string latchName)
        {
            // Reads through the same cached selection as WriteLatch and parses the reply with the
            // invariant culture.
            SelectLatch(latchName);
            return Convert.ToDouble(QueryDevice("diag:latch:val?"), CultureInfo.InvariantCulture);
        }

        public virtual double ReadAbus(string abusName, int numSamples, double period, double delayMs)
        {
            int minimumDelayMs = 10; //this could be smaller, but cannot be 0, because that doesn't make it wait at all.
            // Only a change of node sends the select and waits at least 10 ms: delayMs 0 waits 10
            // ms and delayMs 50 waits 50. For the same node the caller's delay is used as is, so 0
            // means no wait. The int cast truncates, so 2.7 becomes 2. mAbusNode starts null, so
            // the first call for any non-null name selects.
            if (abusName != mAbusNode)
            {
                WriteDevice(string.Format("diag:bloc:abus \"{0}\"", abusName));
                MiscUtils.sleep((int)Math.Max(delayMs, minimumDelayMs));
            }
            else
            {
                MiscUtils.sleep((int)delayMs);
            }
            // The average query carries numSamples and period in invariant format; 100 and 1.0
            // give "diag:bloc:abus:aver? 100,1". The node is recorded before the reply is read, so
            // a failing read still leaves the new node cached.
            WriteDevice(string.Format(CultureInfo.InvariantCulture, "diag:bloc:abus:aver? {0},{1}", numSamples, period));
            mAbusNode = abusName;
            return Convert.ToDouble(ReadDevice(), CultureInfo.InvariantCulture);
        }

        public void LockLatch(string latchName)
        {
            // This writes the selection directly and records it in the selection cache, so a
            // later SelectLatch for another name resends the selection.
            WriteDevice(string.Format("diag:latch:select \"{0}\"", latchName));
            mLastAccessedLatchName = latchName;
            WriteDevice("SERV:PROD:LATC:LOCK 1");
        }

        public void UnlockLatch(string latchName)
        {
            // Same select-then-flag order as LockLatch, clearing the lock instead of setting it.
            WriteDevice(string.Format("diag:latch:select \"{0}\"", latchName));
            mLastAccessedLatchName = latchName;
            WriteDevice("SERV:PROD:LATC:LOCK 0");
        }

        public bool LockLatchState(string latchName)
        {
            WriteDevice(string.Format("diag:latch:select \"{0}\"", latchName));
            mLastAccessedLatchName = latchName;
            // The latch is selected unconditionally, and then the lock query's reply is compared
            // exactly with "1"; any other reply returns false.
            return (QueryDevice("SERV:PROD:LATC:LOCK?") == "1");
        }

        public virtual void WriteCal(string calArrayName, int index, double value)
        {
            // Both checks use the lazily loaded mCalArrays sizes, so no SCPI write is sent for an
            // unknown array or for an index outside 0 to size-1. The first check also loads the
            // size table on first use.
            if (!CheckCalArrayExist(calArrayName))
            {
                string error = string.Format("ERROR!!!  Attempting to write to non-existent cal array {0}.", calArrayName);
                throw new Exception(error);
            }
            if (!CheckCalArrayElementExist(calArrayName, index))
            {
                string error = string.Format("ERROR!!!  Attempting to write to non-existent index {0} within cal array {1}.", index, calArrayName);
                throw new Exception(error);
            }

            // Name, index and value go out in one command with invariant formatting; array X,
            // index 3 and value 0.25 send ":SERV:PRODUCTION:CAL 'X',3,0.25".
            WriteDevice(string.Format(CultureInfo.InvariantCulture, ":SERV:PRODUCTION:CAL '{0}',{1},{2}", calArrayName, index, value));
        }

        public void WriteCalArray(string calArrayName, List<double> calArray)
        {
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal,String.Format("Storing {0} cal array ...",calArrayName),10);
            // Elements are written in list order to indices 0 to Count-1. If the list is longer
            // than the array, the earlier elements are already written when the first out-of-range
            // index throws. An empty list sends no writes but still waits for completion.
            int index = 0;
            foreach (double value  in calArray)
            {
                WriteCal(calArrayName, index, value);
                index++;
            }
            // Completion is checked once, after all writes, not per element; a false result from
            // OperationComplete(90000) throws.
            if (!OperationComplete(90000))
            	throw new Exception ("Instrument took too long to WriteCalArray");
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Cal Array Stored");
        }

        /// <summary>
        /// Typically used to initialize all elements in an array to the board's biggest attenuation value.
        /// 
        /// </summary>
        /// <param name="calArrayName">The name of the array to write</param>
        /// <param name="calArray">Required to know the size of the array to write.  This determines the number of writes.</param>
        /// <param name="value">The value to write to each element in the array.</param>
        public void InitAndWriteCalArray(string calArrayName, List<double> calArray, double value)
        {
            // Only Count is taken from calArray, and every index gets the same value. Unlike
            // WriteCalArray, there is no completion wait or flush afterwards.
            for (int i = 0; i < calArray.Count; i++)
            {
                WriteCal(calArrayName, i, value);
            }
        }
        /// <summary>
        /// Used to write a 2 dimensional cal array to the instrument
        /// </summary>
        /// <param name="calArrayName">instrument cal array name</param>
        /// <param name="calArray">The data you want to write to the instrument</param>
        public void WriteCalArray(string calArrayName, List<List<double>> calArray)
        {
            // Rows are flattened in order with one running index, so rows {a, b} and {c} go to
            // indices 0, 1 and 2. Row lengths may differ and are not checked against a chain
            // count; GetTwoDimCalArray reads elements back in the same order.
            int index = 0;
            foreach(List<double> row in calArray)
            {
                   foreach(double value in row)
                   {
                       WriteCal(calArrayName, index, value);
                       index++;
                   }
            }
            // The flush below runs only after the completion wait succeeds; a timeout throws
            // before it.
            if (!OperationComplete(90000))
                throw new Exception ("Instrument took too long to WriteCalArray");
            // some 2D Cal arrays cannot be written to the eeprom, but may still require this call:
            FlushCal();
            
        }
        
        public void StoreCalToEeprom()
        {
            WriteDevice("SERV:CAL:SOUR:WRIT:EEPR:CAL");
        }

        public void StoreCal(string calArrayName)
        {
            WriteDevice(string.Format("SERV:PRODUCTION:CAL:STORE \"{0}\"", calArrayName));
        }

        public void FlushCal()
        {
            // The command string carries its own newline at the end.
            WriteDevice("SERVice:CALibrate:FLUS\n");
        }

        public virtual double ReadCal(string calArrayName, int index)
        {
            // Same validation as WriteCal before any query. The name is quoted with single quotes,
            // and the reply is parsed with the invariant culture.
            if (!CheckCalArrayExist(calArrayName))
            {
                string error = string.Format("ERROR!!!  Attempting to read from non-existent cal array {0}.", calArrayName);
                throw new Exception(error);
            }
            if (!CheckCalArrayElementExist(calArrayName, index))
            {
                string error = string.Format("ERROR!!!  Attempting to read from non-existent index {0} within cal array {1}.", index, calArrayName);
                throw new Exception(error);
            }

            WriteDevice(string.Format(":SERV:PRODUCTION:CAL? '{0}',{1}", calArrayName, index));
            return Convert.ToDouble(ReadDevice(), CultureInfo.InvariantCulture);
        }

        public List<double> GetCalArray(string calArrayName)
        {
            List<double> calArray = new List<double>();
            double result;
            // Unlike ReadCal, this asks the instrument for the size and skips the cached existence
            // checks. It reads indices 0 to size-1 with the name in double quotes, and each reply
            // goes through QueryDevice's out overload; a size of 0 returns an empty list.
            int elements = GetCalArraySize(calArrayName);
            for (int i = 0; i < elements; i++)
            {
                QueryDevice(string.Format("SERV:PRODUCTION:CAL? \"{0}\",{1}", calArrayName, i), out result);
                calArray.Add(result);
            }
            return calArray;

        }

        public void RestoreCalArray(string calArrayName)
        {
            WriteDevice("SERVice:CALibrate:SOURce:CAL:ARRay:RESTore");
        }

        public void BackupCals()
        {
            WriteDevice("SERVice:CALibrate:BACKup");
        }

        public void RestoreCals()
        {
            WriteDevice("SERVice:CALibrate:RESTore");
        }

        public void RefreshCals()
        {
            WriteDevice("SERVice:CALibrate:REFResh");
        }

        public int GetCalArraySize(string calArrayName)
        {
            // Int32.Parse uses the current culture and throws FormatException on a non-numeric
            // reply.
            return Int32.Parse(QueryDevice(string.Format("SERV:PROD:CAL:SIZE? \"{0}\"", calArrayName)));
        }

        public virtual void SetCalArraySize(string calArrayName, int numberOfElements)
        {
            // An unknown name is ignored with no write. For a known name the cached size is
            // updated as well, so later WriteCal and ReadCal calls check against the new size
            // without reloading the table.
            if (CheckCalArrayExist(calArrayName))
            {
                string scpi = string.Format("SERV:PROD:CAL:SIZE \"{0}\", {1}", calArrayName, numberOfElements);
                WriteDevice(scpi);
                mCalArrays[calArrayName] = numberOfElements;
            }
        }

        public List<List<double>> GetTwoDimCalArray(string arrayName)
        {
            List<List<double>> table = new List<List<double>>();
            List<double> idat = new List<double>();
            // Get num chains
            int numChains = IsuWave ? GetCalArraySize("MW: RF CHAIN INDEX") : GetCalArraySize("RF: RF CHAIN INDEX");
            // Get num frequencies
            int elem = GetCalArraySize(arrayName);
            // Integer division drops any remainder: 30 elements over 3 chains give 10 rows of 3,
            // and element 30 of a 31-element array is never read. A chain count of 0 throws
            // DivideByZeroException.
            int numFreqs = elem / numChains;
            for (int freqItr = 0; freqItr < numFreqs; freqItr++)
            {
                for (int chainItr = 0; chainItr < numChains; chainItr++)
                {
                    // Frequency f and chain c sit at index f*numChains+c, so with 3 chains row 2
                    // reads indices 6, 7 and 8 through ReadCal, which validates each index.
                    idat.Add(ReadCal(arrayName, freqItr * numChains + chainItr));
                }
                table.Add(idat);
                // A fresh list is started after each row is added, so rows do not share storage.
                idat = new List<double>();
            }
            return table;
        }

        public List<string> CalArrayNames()
        {
            // Copies the keys of the CalArrayGetNames cache into a new list, so callers may change
            // the result. The cache itself is loaded once and is not refreshed.
            return new List<string>(CalArrayGetNames().Keys);
        }
        #endregion

        #region member variable declarations.

        /// <summary>
        /// Name-to-size cache for CalArrayNames; null means not loaded yet. It is filled separately
        /// from mCalArrays, which holds the same kind of data for the validity checks.
        /// </summary>
        Dictionary<string, int> mCalArrayNames = null;
        private string mOptionString;
        /// <summary>
        /// Name-to-size table behind CheckCalArrayExist and CheckCalArrayElementExist. Empty means
        /// not loaded, and SetCalArraySize updates entries in place.
        /// </summary>
        private Dictionary<string, int> mCalArrays = new Dictionary<string, int>();
        /// <summary>
        /// Latch name to register address text for the Hermes latch methods, filled on first lookup
        /// by initializeHermesLatches.
        /// </summary>
        private Dictionary<string, string> mHermesLatches = new Dictionary<string, string>();
        /// <summary>
        /// Last node selected on the analog bus. It starts null, and Reset and PowerOnPreset set it
        /// to an empty string so the next ReadAbus reselects.
        /// </summary>
        string mAbusNode;
        private bool mInternalFrequencyReference;
        /// <summary>
        /// 0.0 here and in the minimum field below means "not read yet"; see MaxFrequency_MHz and
        /// MinFrequency_MHz.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        private double mFrequencyMax_MHz = 0.0;
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private double mFrequencyMin_MHz = 0.0;

        #endregion

        private Dictionary<string, int> CalArrayGetNames()
        {
            // Loads once. The count is queried and the LIST command is sent; then each LIST? reply
            // is taken as the next array name, whose size is queried by name. Dictionary.Add
            // throws if the instrument lists a name twice.
            if (mCalArrayNames == null)
            {
                mCalArrayNames = new Dictionary<string, int>();
                WriteDevice("SERV:PROD:CAL:COUNT?");
                int numCal = Convert.ToInt32(ReadDevice());
                WriteDevice("SERV:PROD:CAL:LIST");

                for (int i = 0; i < numCal; i++)
                {
                    WriteDevice("SERV:PROD:CAL:LIST?");
                    string calName = ReadDevice();
                    WriteDevice("SERV:PROD:CAL:SIZE? '" + calName + "'");
                    int calSize = Convert.ToInt32(ReadDevice());
                    mCalArrayNames.Add(calName, calSize);
                }
            }
            return mCalArrayNames;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool RFState
        {
            get
            {
                // The reply is compared exactly with "1"; true writes 1 and false writes 0.
                return QueryDevice("output:stat?") == "1"; 
            }
            set
            {
                WriteDevice(string.Format("OUTput:STATe {0}", value ? 1 : 0));
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool ModulationState
        {
            get
            {
                return QueryDevice("OUTput:MODulation:STATe?") == "1";
            }
            set
            {
                WriteDevice(string.Format("OUTput:MODulation:STATe {0}", value ? 1 : 0));
            }
        }

        /// <summary>
        /// True = ALC Open
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AlcOpen
        {
            get
            {
                // Inverted mapping: ALC state 0 means open, so the getter returns true for "0" and
                // the setter writes 0 for true.
                return QueryDevice("pow:alc:stat?") == "0";
            }
            set
            {
                WriteDevice(string.Format("POW:ALC:STATe {0}", value ? 0 : 1));
            }
        }

        /// <summary>
        /// True = ATTEN Hold
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AttenHoldState
        {
            get
            {
                // Inverted like AlcOpen: auto 0 is hold. AlcLevel_dBm and AttenLevel_dB set this
                // to true before writing a level.
                return QueryDevice("pow:att:auto?") == "0";
            }
            set
            {
                WriteDevice(string.Format("pow:att:auto {0}", value ? 0 : 1));
            }
        }
        /// <summary>
        /// True = ATTEN HP bypass
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AttenBypassState
        {
            get
            {
                return QueryDevice("pow:att:bypass?") == "1";
            }
            set
            {
                // True sends bypass 1, taking the attenuator out of the path.
                WriteDevice(string.Format("pow:att:bypass {0}", value ? 1 : 0));
            }
        }


        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DigModState
        {
            get
            {
                // On models that IsDigital rejects, the getter returns false without a query and
                // the setter sends nothing, so setting true there has no effect.
                if (IsDigital)
                    return QueryDevice(":SOUR:DM:STAT?") == "1";
                else
                    return false;
            }
            set
            {
                if (IsDigital)
                    WriteDevice(string.Format(":SOUR:DM:STAT {0}", value ? 1 : 0));
            }
        }

        public void SetArbIqDcLevel(double iValue, double qValue)
        {
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool unleveled
        {
            get
            {
                double intOut;
                // The ALC integrator node is read with 100 samples, period 1.0 and no extra delay.
                // The node name depends on IsuWave, and a change of node still costs the 10 ms
                // minimum wait inside ReadAbus.
                if (IsuWave)
                {
                    intOut = ReadAbus("MW: INT_OUT", 100, 1.0, 0.0);
                }
                else
                {
                    intOut = ReadAbus("RF: ALC_LOOP_INT", 100, 1.0, 0.0);
                }
                // A magnitude below 9.0 counts as leveled for either sign: 8.9 and -8.9 return
                // false, while 9.0 and -9.5 return true.
                if (Math.Abs(intOut) < 9.0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool InternalFrequencyReference
        {
            get
            {
                // Only the exact reply "INT" counts as internal; any other reply, such as "EXT",
                // reads as external. Every read refreshes the field.
                string response = QueryDevice("ROSC:SOUR?");
                if (response == "INT") mInternalFrequencyReference = true;
                else mInternalFrequencyReference = false;
                return mInternalFrequencyReference;
            }
            set
            {
                mInternalFrequencyReference = value;
                if (value)
                    WriteDevice("ROSC:SOUR INT");
                else
                    WriteDevice("ROSC:SOUR EXT");
            }
        }

        public override void SetVernier(VernierLevelEnum vernier)
        {
            // GetVernier resolves the level, querying the trip point where needed, and the result
            // is written through Amplitude_dBm, which also updates mAmplitude_dBm.
            Amplitude_dBm = GetVernier(vernier);
        }

        public override double GetVernier(VernierLevelEnum vernier)
        {
            // Microwave instruments start attenuation at 5 dB not 10 dB.  There's no automated way to check
            // So, check model number string
            double Increment;
            // Contains("67") matches the substring anywhere in ModelNumber, not only as a prefix.
            if (ModelNumber.Contains("67"))
            {
                Increment = 5;
            }
            else
            {
                Increment = 10;
            }
            // With a trip point of -5 dBm and Increment 10: Low gives -4.99, Mid 0, High 5,
            // Fine_Low -10 and Fine_Low_Low -15. Fine_Floor is a fixed -15, and Max comes from
            // GetMaxSpecPower. Each trip-point case queries AttenTripPoint once, and unlisted enum
            // values throw NotImplementedException.
            switch (vernier)
            {
                case (VernierLevelEnum.Low):
                    return AttenTripPoint + .01;
                case (VernierLevelEnum.Mid):
                    return AttenTripPoint + (Increment / 2);
                case (VernierLevelEnum.High):
                    return AttenTripPoint + Increment;
                case (VernierLevelEnum.Max):
                    return GetMaxSpecPower(mFrequency_MHz);
                case (VernierLevelEnum.Fine_Low):
                    return AttenTripPoint - 5;
                case (VernierLevelEnum.Fine_Low_Low):
                    return AttenTripPoint - 10;
                case (VernierLevelEnum.Fine_Floor):
                    return -15;
                default:
                    throw new NotImplementedException("This vernier level not implimented");
            }
        }

        public double GetMaxSpecPower(double freq_MHz)
        {
            double maxSpecPower = 20;
            return maxSpecPower;
        }

        public void CalAbusNode(string abusNode, int numAverage, int period)
        {
            // Selects the node and records it, so a following ReadAbus on the same node skips
            // reselecting. It then waits a fixed 100 ms, starts the node calibration and waits for
            // completion; the OperationComplete result is not checked, so a timeout does not throw
            // here.
            WriteDevice(string.Format("diag:bloc:abus \"{0}\";", abusNode));
            mAbusNode = abusNode;
            MiscUtils.sleep(100);
            WriteDevice(string.Format("diag:bloc:abus:cal {0},{1}", numAverage, period));
            OperationComplete(20000);
        }

        public void ZeroAbusNode()
        {
            // This is a NOP.  Must select a node, but not zero it...
            WriteDevice(string.Format("diag:bloc:abus \"{0}\";", "RF: REF_GND"));
            // Recording the ground node keeps mAbusNode matched to the instrument, so the next
            // ReadAbus of any other node reselects.
            mAbusNode = "RF: REF_GND";
        }


        public void DoPowerSearch()
        {
            // Blocks on OperationComplete() with no arguments and ignores its result.
            WriteDevice("pow:alc:sear once");
            OperationComplete();
        }

        public void PowerSearchMode(bool state)
        {
            if (state)
                WriteDevice(":DIAGnostic:POWer:ALC:SEARch ON");
            else
                WriteDevice(":DIAGnostic:POWer:ALC:SEARch OFF");
            OperationComplete();
        }

        public void SetALCSpeedUp(bool highBw)
        {
            int spd;
            if (IsuWave)
            { // Microwave
                // Verified: This is supposed to be straight trigger over/under
                // There's other hidden bits in mod_pulse and ext_mod_pulse
                WriteLatch("MW: ALC_INT_BW_CNTL", highBw ? 0 : 1);
            }
            else
            {
                // On RF models the drive-control latch is read, masked with 0xF8 (keeping only
                // bits 3 to 7) and written back. A read of 0x3F (63) becomes 0x38 (56) for high
                // bandwidth and 56 + 2 = 58 for low. The writes and reads go through WriteLatch
                // and ReadLatch, so the select cache switches between the two latches.
                if (highBw)
                {
                    WriteLatch("RF: ALC_INT_BW_CTL", 4);
                    spd = (int)ReadLatch("RF: ALC_MOD_DRV_CTL");
                    spd = spd & 0xF8;
                    WriteLatch("RF: ALC_MOD_DRV_CTL", spd);
                }
                else
                {
                    // Filters out mod pulse above like 1kHz
                    WriteLatch("RF: ALC_INT_BW_CTL", 2);
                    spd = (int)ReadLatch("RF: ALC_MOD_DRV_CTL");
                    spd = spd & 0xF8;
                    WriteLatch("RF: ALC_MOD_DRV_CTL", spd + 2);

                }
            }

        }

        public virtual void SetAtten(int atten_dB)
        {
            double step;
            string latchName;
            // Microwave models accept 24 levels, 0 to 115 dB in 5 dB steps, each mapped to a fixed
            // latch value taken from the table; any other dB value throws before anything is
            // written.
            if (IsuWave)
            {
                latchName = "MW: ATTEN";
                switch (atten_dB)
                {

                    case 0:
                        step = 0;
                        break;
                    case 5:
                        step = 1;
                        break;
                    case 10:
                        step = 2;
                        break;
                    case 15:
                        step = 3;
                        break;
                    case 20:
                        step = 4;
                        break;
                    case 25:
                        step = 5;
                        break;
                    case 30:
                        step = 6;
                        break;
                    case 35:
                        step = 7;
                        break;
                    case 40:
                        step = 16;
                        break;
                    case 45:
                        step = 17;
                        break;
                    case 50:
                        step = 18;
                        break;
                    case 55:
                        step = 19;
                        break;
                    case 60:
                        step = 20;
                        break;
                    case 65:
                        step = 21;
                        break;
                    case 70:
                        step = 22;
                        break;
                    case 75:
                        step = 23;
                        break;
                    case 80:
                        step = 24;
                        break;
                    case 85:
                        step = 25;
                        break;
                    case 90:
                        step = 26;
                        break;
                    case 95:
                        step = 27;
                        break;
                    case 100:
                        step = 28;
                        break;
                    case 105:
                        step = 29;
                        break;
                    case 110:
                        step = 30;
                        break;
                    case 115:
                        step = 31;
                        break;
                    default:
                        throw new Exception("bad atten value in MxgAdjustmentDriver.SetAtten");
                }
            }
            else
            {
                // RF models accept 27 levels, 0 to 130 dB in 5 dB steps, each looked up in the
                // table below.
                latchName = "RF: ATTEN";
                switch (atten_dB)
                {
                    case (0):
                        step = 0xFF;
                        break;
                    case (5):
                        step = 0xFD;
                        break;
                    case (10):
                        step = 0x7D;
                        break;
                    case (15):
                        step = 0xF9;
                        break;
                    case (20):
                        step = 0x79;
                        break;
                    case (25):
                        step = 0xB9;
                        break;
                    case (30):
                        step = 0x39;
                        break;
                    case (35):
                        step = 0xE9;
                        break;
                    case (40):
                        step = 0x69;
                        break;
                    case (45):
                        step = 0xA9;
                        break;
                    case (50):
                        step = 0x29;
                        break;
                    case (55):
                        step = 0xD9;
                        break;
                    case (60):
                        step = 0x59;
                        break;
                    case (65):
                        step = 0x99;
                        break;
                    case (70):
                        step = 0x19;
                        break;
                    case (75):
                        step = 0xC9;
                        break;
                    case (80):
                        step = 0x49;
                        break;
                    case (85):
                        step = 0x89;
                        break;
                    case (90):
                        step = 0x09;
                        break;
                    case (95):
                        step = 0xD1;
                        break;
                    case (100):
                        step = 0x51;
                        break;
                    case (105):
                        step = 0x91;
                        break;
                    case (110):
                        step = 0x11;
                        break;
                    case (115):
                        step = 0xC1;
                        break;
                    case (120):
                        step = 0x41;
                        break;
                    case (125):
                        step = 0x81;
                        break;
                    case (130):
                        step = 0x01;
                        break;
                    default:
                        // Any negative request maps to one fixed latch value instead of throwing;
                        // a positive value off the 5 dB grid or above 130 throws before anything
                        // is written.
                        if (atten_dB < 0)
                        {
                            step = 0xFE;
                        }
                        else
                        {
                            throw new Exception("bad atten value in MxgAdjustmentDriver.SetAtten");
                        }
                        break;
                }
            }
            // Both branches end in one WriteLatch on the chosen board's attenuator latch, going
            // through the select cache.
            WriteLatch(latchName, step);
        }

        // Reset always sets to "*RST" mode/state.  Reset sets low-level state to SCPI
        // suite of tests...
        public override void Reset()
        {
            base.Reset();
            mAbusNode = ""; // Instrument was reset.  Need to resend abus node select...
        }

        public void HardPreset()
        {
            int openTimeout_ms = 10000;
            // Sends the production hard power-up command, then closes the interface, blocks the
            // thread for 10 s and reopens it; only a false result from ReOpenComInterface throws.
            WriteDevice("SERV:PRODUCTION:HPUP");
            CloseComInterface();
            Thread.Sleep(10000);
            if (!ReOpenComInterface(openTimeout_ms))
                throw new Exception("Unable to re-connect to instrument.");
        }

        public override void PowerOnPreset()
        {
            // The caller's timeout is saved so both exit paths can restore it. The 500 ms timeout
            // also applies to the three commands below and makes each *OPC? probe give up quickly
            // while the instrument is restarting.
            int callerTimeOut_ms = TimeOut_ms;
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Presetting DUT ...", 30);
            TimeOut_ms = 500;
            WriteDevice("SYST:PON:TYPE PRESET");
            WriteDevice("SYST:PRES:TYPE NORMAL");
            WriteDevice("SERV:PRODUCTION:PUP");
            // Cleared as in Reset, so the next ReadAbus resends its node selection.
            mAbusNode = "";
            bool opcAnswered;
            // The start time is taken before the fixed 10 s wait, so the 120 s limit leaves about
            // 110 s of polling.
            DateTime startTime = DateTime.Now;
            opcAnswered = false;

            // Preset might take a while. Give a few seconds to start.
            MiscUtils.sleep(10000);
            do
            {
                try
                {
                    // Any exception from the probe, such as a timeout, is swallowed and the loop
                    // tries again; the first call that returns without throwing ends the loop,
                    // whatever the reply.
                    QueryDevice("*OPC?");
                    opcAnswered = true;
                }
                catch { }
                TimeSpan elapsed = DateTime.Now - startTime;
                // About 120 s after the preset commands are sent, polling stops, the earlier
                // timeout is restored and an exception is thrown.
                if (elapsed.TotalMilliseconds > 120000)
                {
                    string err = "Error during DUT Power On Preset.  Failed to reestablish connection to DUT.";
                    LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, err);
                    TimeOut_ms = callerTimeOut_ms;
                    throw new Exception(err);
                }
            } while (!opcAnswered);
            // A further 3 s pause follows the first answer before the caller's timeout is
            // restored.
            MiscUtils.sleep(3000);
            TimeOut_ms = callerTimeOut_ms;
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "DUT Preset");
        }
        #region MultiModule Support
        public string ModulePartNumber(MxgBoardNameEnum moduleName)
        {
            // The Module methods index the header fields as 0 hardware ID, 1 part number, 2 serial
            // number, 3 Vuf and 4 OfRev. A header with fewer fields throws
            // IndexOutOfRangeException.
            string modCardID = LookupModuleCardID(moduleName);
            return ReturnModuleHeaderInfo(modCardID)[1];
        }

        public string ModuleSerialNumber(MxgBoardNameEnum moduleName)
        {
            string modCardID = LookupModuleCardID(moduleName);
            return ReturnModuleHeaderInfo(modCardID)[2];
        }

        public string ModuleVuf(MxgBoardNameEnum moduleName)
        {
            string modCardID = LookupModuleCardID(moduleName);
            return ReturnModuleHeaderInfo(modCardID)[3];
        }

        public string ModuleHwid(MxgBoardNameEnum moduleName)
        {
            //Need to Query the EXT PC Board to generate the hardware ID
            if (moduleName == MxgBoardNameEnum.EXT)
            {
                return QueryDevice("FREQ:EXT:HWID?");
            }
            else
            {
                string modCardID = LookupModuleCardID(moduleName);
                return ReturnModuleHeaderInfo(modCardID)[0];
            }
        }

        public string ModuleOfRev(MxgBoardNameEnum moduleName)
        {
            string modCardID = LookupModuleCardID(moduleName);
            return ReturnModuleHeaderInfo(modCardID)[4];
        }
        #endregion
		
        #endregion

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double AlcLevel_dBm
        {
            get
            {
                // The level is read through QueryDevice's out overload into the backing field, so
                // the field holds the latest value read or written.
                QueryDevice(":POW:ALC:LEV?", out mAlcLevel_dBm);
                return mAlcLevel_dBm;
            }
            set
            {
                // Attenuator hold is set before the level is written, which sends pow:att:auto 0.
                // The value then goes out with an explicit dBm unit.
                mAlcLevel_dBm = value;
                AttenHoldState = true;
                WriteDevice(string.Format(CultureInfo.InvariantCulture, ":POW:ALC:LEV {0} dBm", mAlcLevel_dBm));
            }
        }
        private double mAlcLevel_dBm;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double AttenLevel_dB
        {
            get
            {
                QueryDevice(":POW:ATT?", out mAttenLevel_dB);
                return mAttenLevel_dB;
            }
            set
            {
                // Same hold-first order as AlcLevel_dBm, with the level sent in DB.
                mAttenLevel_dB = value;
                AttenHoldState = true;
                WriteDevice(string.Format(CultureInfo.InvariantCulture, ":POW:ATT {0} DB", mAttenLevel_dB));
            }
        }
        private double mAttenLevel_dB;

        #region IMxgAdjustment Members

        private DigModSourceEnum mDigModSource = DigModSourceEnum.External3;
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DigModSourceEnum DigModSource
        {
            get
            {
                return mDigModSource;
            }
            set
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        /// <summary>
        /// Holds the enum's default value until the setter runs; the getter returns this cache
        /// without querying the instrument.
        /// </summary>
        private IQAutoAttenConfigEnum mIqAutoAttenConfiguration;
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IQAutoAttenConfigEnum IQAutoAttenConfiguration
        {
            get
            {
                return mIqAutoAttenConfiguration;
            }
            set
            {
                // Convert.ToString writes the enum member's name, so External3 sends
                // "dm:mod:att:ext External3". The cache changes only after the write call returns.
                WriteDevice("dm:mod:att:ext " + Convert.ToString(value));
                mIqAutoAttenConfiguration = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double IQExtInputRms
        {
            get
            {
                // The configuration is switched first only when the cache shows another value. It
                // goes through the setter, so the cache and the command stay matched before the
                // level is measured and read.
                if (mIqAutoAttenConfiguration != IQAutoAttenConfigEnum.External3)
                {
                    IQAutoAttenConfiguration = IQAutoAttenConfigEnum.External3;
                }
                WriteDevice("dm:mod:att:ext:lev:meas");
                MiscUtils.sleep(500);
                WriteDevice("dm:mod:att:ext:lev:meas");
                WriteDevice("dm:mod:att:ext:lev?");
                return Convert.ToDouble(ReadDevice(), CultureInfo.InvariantCulture);
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double AttenTripPoint
        {
            get
            {
                // Queried on every access; GetVernier reads it once for each trip-point-based
                // level.
                WriteDevice("DIAGnostic:BLOCk:ATTenuation:TRIP?");
                return Convert.ToDouble(ReadDevice(), CultureInfo.InvariantCulture);
            }
        }

        public bool IsWaveformInMemory(string waveformName)
        {
            string cmd = "MEM:SIZE? \"";
            cmd += waveformName;
            cmd += "\"";
                
            // A size reply of -1 means no such waveform; any other integer, including 0, returns
            // true. Convert.ToInt32 throws on a non-numeric reply.
            int memorySize = Convert.ToInt32(QueryDevice(cmd));
            if (memorySize == -1)
                return false;
            else
                return true;
            
        }

        public void LoadArbWaveform(string WaveformName)
        {
            string commandToSend = null;
            // The exact, case-sensitive name NONE selects the built-in test waveform command
            // instead of a named one; other names are quoted as given.
            if (WaveformName == "NONE")
            {
                commandToSend = ":RAD:ARB:GEN:TEST:WAV";
            }
            else
            {
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Load selected Arb waveform into BBG memory for playback.");
                commandToSend = ":RAD:ARB:WAV ";
                commandToSend += "\"";
                commandToSend += WaveformName;
                commandToSend += "\"";
            }
            WriteDevice(commandToSend);


        }

        public void BaseBandFreqOffsetPhaseReset()
        {
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Normal, "Resets baseband frequency offset phase");
            WriteDevice(":RAD:ARB:BAS:FREQ:OFFSET:PHAS:RES");
        }

        #endregion

        #region Private member functions

        private string[] ReturnModuleHeaderInfo(string cardID)
        {
            try
            {
                // The reply is stripped of surrounding double quotes and split on commas, so a
                // reply of "6,PN,SN" in quotes yields three fields. Any exception on the way,
                // including one from the query, is replaced by one that names the card.
                string primaryCardInfo = QueryDevice("serv:prod:card:data? \"" + cardID + "\"");
                primaryCardInfo = primaryCardInfo.Trim('"');
                return primaryCardInfo.Split(',');
            }
            catch
            {
                throw new Exception("problem during read of \"" + cardID + "\" header info.");
            }
        }

        private string LookupModuleCardID(MxgBoardNameEnum moduleName)
        {
            string moduleCardID;
            // Maps each board enum to its card ID string, with EXT read as UPC here, although
            // ModuleHwid handles EXT with its own query. Any other enum value throws.
            switch (moduleName)
            {
                case MxgBoardNameEnum.RF:
                    moduleCardID = "RF";
                    break;
                case MxgBoardNameEnum.Digital:
                    moduleCardID = "BB";
                    break;
                case MxgBoardNameEnum.Microwave:
                    moduleCardID = "MW";
                    break;
                case MxgBoardNameEnum.EXT:
                    moduleCardID = "UPC";
                    break;

                default:
                    throw new Exception("No Case for " + moduleName.ToString() + " in \"ModuleCardIDLookup\"");

            }
            return moduleCardID;
        }

        private bool CheckCalArrayExist(string calArrayName)
        {
            // Lazy/Deferred initialization
            if (mCalArrays.Count == 0)
                GetCalArrayNames();
            // If the instrument lists no arrays, the table stays empty and every check queries the
            // list again.
            return mCalArrays.ContainsKey(calArrayName);
        }

        private bool CheckCalArrayElementExist(string calArrayName, int element)
        {
            // Negative indices are rejected first. The size lookup assumes the name exists, which
            // callers check first, and throws KeyNotFoundException otherwise. For a size of 10,
            // index 9 passes (10 <= 10) and index 10 fails.
            if (element < 0) return false;

            // Lazy/Deferred initialization
            if (mCalArrays.Count == 0)
                GetCalArrayNames();
            return element + 1 <= mCalArrays[calArrayName];

        }

        //This method will get a dictionary that returns the size of each cal array.  The key is 
        //the name of the cal array, and the value returned by the dictionary is the size of that array.
        private void GetCalArrayNames()
        {
            WriteDevice("SERV:PROD:CAL:COUNT?");
            int numCal = Convert.ToInt32(ReadDevice());
            WriteDevice("SERV:PROD:CAL:LIST");

            for (int i = 0; i < numCal; i++)
            {
                WriteDevice("SERV:PROD:CAL:LIST?");
                string calName = ReadDevice();
                WriteDevice("SERV:PROD:CAL:SIZE? '" + calName + "'");
                int calSize = Convert.ToInt32(ReadDevice());
                // Same listing sequence as CalArrayGetNames but into mCalArrays; Add throws on a
                // repeated name.
                mCalArrays.Add(calName, calSize);
            }

        }

        public void WriteScpiBlock( string scpiCommand, byte[] data, bool flushAndEnd )
        {
            ASCIIEncoding ascii = new ASCIIEncoding();
            // The number of decimal digits in the data length goes into the block header: 1234
            // data bytes give numberOfDigits 4 and the header " #41234".
            int numberOfDigits = data.Length.ToString( CultureInfo.InvariantCulture ).Length;
            byte[] block;
            // The buffer holds the command, 3 header characters (space, #, digit count), the
            // length digits and the data. A 19-character command with 1234 data bytes needs
            // 19+3+4+1234 = 1260 bytes, or 1261 with flushAndEnd, whose extra last byte is set to
            // the newline 0x0A.
            if( !flushAndEnd )
                block = new byte[ scpiCommand.Length + 3 + numberOfDigits + data.Length ];
            else
            {
                block = new byte[ scpiCommand.Length + 3 + numberOfDigits + data.Length + 1 ];
                block[block.Length - 1] = 0x0A;
            }
            // The header is appended before encoding, so scpiCommand.Length afterwards is the
            // offset where the data begins; this holds only while the command is ASCII, one byte
            // per character.
            scpiCommand += string.Format( " #{0}{1}",numberOfDigits, data.Length );
            ascii.GetBytes( scpiCommand ).CopyTo( block, 0 );
            data.CopyTo( block, scpiCommand.Length );
            // The whole block goes out as one raw write through DirectIO, not through WriteDevice.
            DirectIO.WriteBytes( block );
        }

        public virtual byte[] ReadScpiBlock()
        {
            ASCIIEncoding ascii = new ASCIIEncoding();
            // Parses a definite-length block: '#', one digit n, n digits giving the byte count,
            // then the data. For "#3100" it reads 3 length digits, then 100 + 1 bytes, and returns
            // the first 100; the one byte past the data is read and dropped. A non-digit count
            // throws FormatException.
            byte[] header = DirectIO.ReadBytes( 2 );
            if( header[0] != '#' )
            {
                throw new Exception( "Block data read not recognized." );
            }
            int byteCountLength = Convert.ToInt32( ascii.GetString( header, 1, 1 ) );
            header = DirectIO.ReadBytes( byteCountLength );
            int byteCount = Convert.ToInt32( ascii.GetString( header, 0 , byteCountLength ) );
            header = DirectIO.ReadBytes( byteCount + 1 );
            byte[] data = new byte[byteCount];
            Array.Copy( header, data, byteCount );
            return data;
        }

        public void WriteHermesLatch(string latchName, double value)
        {
            // This one's a little tricky because we have more than one type of asic running in the DSP's at the
            // same time.  We need to set the proper Hermes "component" register map type because the MXG SW
            // adds this prefix to the "component" register map before actually writing to hardware.  Because there
            // can be address collisions between the register maps, we need to help the MXG SW by making sure its
            // pointing at the right one.  This unfortunately requires us to understand a bit about the register
            // maps the MXG SW is using...
            if( latchName.StartsWith( "FX" ) )
            {
                if (latchName.Contains("U1_TEST_REG") || latchName.Contains("FX_SLOTID"))
                    WriteDevice(":diag:ext:comp:type UONE");
                else
                    WriteDevice(":diag:ext:comp:type BBFX");
            }
            else
            {
                WriteDevice(":diag:ext:comp:type BBSX");
            }

            // The key is the text two characters past the first colon, skipping ": ", so "FX:
            // FX_DIAG_LATCH" becomes "FX_DIAG_LATCH". A name with no colon loses only its first
            // character. The full name, prefix included, decides the component type above.
            string latchKey = latchName.Substring( latchName.IndexOf(':')+2);

            // The value is cast to uint, dropping any fraction, and written as 8 hex digits: 255.0
            // sends "000000FF" and 10.7 sends "0000000A". An unknown key gets address "0" from
            // getHermesLatchAddress.
            string scpi = string.Format( "diag:ext:latch \"{0}\", \"{1:X8}\"", getHermesLatchAddress(latchKey), (uint)value  );
            WriteDevice( scpi );
        }

        public void WriteHermesLatch( string latchName, double value, string registerMap )
        {
        }

        public double ReadHermesLatch(string latchName)
        {
            // Uses the same component-type choice and key extraction as WriteHermesLatch; the two
            // must stay in step so a read reaches the register a write set.
            if( latchName.StartsWith( "FX" ) )
            {
                if (latchName.Contains("U1_TEST_REG") || latchName.Contains("FX_SLOTID"))
                    WriteDevice(":diag:ext:comp:type UONE");
                else
                    WriteDevice( ":diag:ext:comp:type BBFX" );
            }
            else
            {
                WriteDevice( ":diag:ext:comp:type BBSX" );
            }

            string latchKey = latchName.Substring( latchName.IndexOf( ':' ) + 2 );
            string scpi = string.Format("diag:ext:latch? \"{0}\"", getHermesLatchAddress(latchKey));
            string resultAsString = QueryDevice(scpi);
            double resultAsDouble;
            try
            {
                // The reply is parsed as hexadecimal, so "FFFF" returns 65535. A parse failure is
                // logged and returns 0.
                resultAsDouble = UInt32.Parse(resultAsString, NumberStyles.HexNumber | NumberStyles.AllowHexSpecifier);
            }
            catch
            {
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.ErrorOnly, "Exception occurred while reading a Hermes latch.  Value returned will be 0.");
                resultAsDouble = 0;
            }
            // HexNumber caused Int32 to not parse. Made this a hex number because you expect
            // to be comparing the result to a hex value. Adding UInt32 instead of Int32 since "FFFF"
            // will be returned when latch is used before being initialized
            return resultAsDouble;
        }

        public double ReadHermesLatch( string latchName, string registerMap )
        {
            return 0;
        }

        public void programHermesFpga(int position, string filename)
        {
            // Positions outside 1 and 2 throw before anything is written; 1 selects BBFX and 2
            // selects BBSX, and then the file name is sent in quotes.
            if( position < 1 || position > 2 )
                throw new ArgumentOutOfRangeException( "position", "Needs to be either '1' or '2'" );
            if( position == 1  )
            {
                WriteDevice( ":diag:ext:comp:type BBFX" );
            }
            else if( position == 2 )
            {
                WriteDevice( ":diag:ext:comp:type BBSX" );
            }
            WriteDevice( ":diag:ext:comp:fpga \"" + filename + "\"" );
        }
        public void programHermesFpga(int position, byte[] fpgaImage)
        {
            // There is no range check here: 1 selects BBFX and every other position selects BBSX.
            // The image goes out through WriteScpiBlock as a definite-length block with a trailing
            // newline.
            if (position == 1)
                WriteDevice( ":diag:ext:comp:type BBFX" );
            else 
                WriteDevice( ":diag:ext:comp:type BBSX" );
            WriteScpiBlock( ":diag:ext:comp:boot",  fpgaImage, true );
        }
        #endregion

        private string getHermesLatchAddress( string latch )
        {
            // The table is built on the first lookup. Any lookup failure, normally an unknown key,
            // is logged and yields "0", so the caller still sends its command with address 0.
            if( mHermesLatches.Count == 0 ) initializeHermesLatches();
            string address;
            try
            {
                address = mHermesLatches[latch];
            }
            catch
            {
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.ErrorOnly, "Exception occurred retrieving the Hermes latch address!  Latch probably is not defined.");
                address = "0";
            }
            return address;
        }
        /// <summary>
        /// Fills the name-to-address table used by getHermesLatchAddress. Addresses are hex text
        /// passed unchanged into the SCPI latch commands, and keys must match exactly, including
        /// case and bit-range suffixes such as "[31:0]". Dictionary.Add throws ArgumentException on
        /// a repeated key, so each name may appear once, while several names share one address
        /// string.
        /// </summary>
        private void initializeHermesLatches()
        {
// FPGA Section


            mHermesLatches.Add("FX_FPGA_VERSION","100");
            mHermesLatches.Add("FX_FPGA_VERSION_STAMP","108");

            mHermesLatches.Add( "FX_FPGA_VERSION_SUMCHK", "110" );        //read  External

            mHermesLatches.Add( "FX_RESET_CNTRL", "118" );      
            mHermesLatches.Add( "FX_USE_BITSLIP", "138" );

            mHermesLatches.Add( "FX_SAP", "140" );               //write External trigger set
    
            mHermesLatches.Add( "FX_SERDES_RESET_L", "120" );    // write bit0 reset serdes
            mHermesLatches.Add( "FX_SYNC_RESET", "158" );       //write bit0 reset sync_ctrls

            mHermesLatches.Add( "FX_TRAIN_PAT[31:0]", "128" );    //write on loopback bits 31-0
            mHermesLatches.Add( "FX_TRAIN_PAT[43:32]", "130" );    //write on loopback, bits 43-32 in bits 11:0
    
// CONTROL

            mHermesLatches.Add("FX_AUX_RESET","260");       //write aux clock reset 
            mHermesLatches.Add("FX_STR_FIFO_RESET","268");       //write aux clock reset 

// BASEBAND
            mHermesLatches.Add("FX_BB_EVEN_L_ODD_H","178");      //write to enable outputs(external)
            mHermesLatches.Add("FX_BTBRX_STATUS","200");      //read fifo status external
            mHermesLatches.Add("FX_FROMSX1_STATUS","208");     
            mHermesLatches.Add("FX_FROMSX2_STATUS","210");     
            mHermesLatches.Add("FX_SAUX_STATUS","218");      
            mHermesLatches.Add("FX_RMB0_STATUS","220");     
            mHermesLatches.Add("FX_RMB1_STATUS","228");     
            mHermesLatches.Add("FX_FIFO_SELECT","170");       //write a 1 to select low jitter  
            mHermesLatches.Add("FX_LP_SELECT","278");       //write a 1 to select low jitter

// LOW JITTER

           
            mHermesLatches.Add( "FX_LP1_RESET_N", "2C0" );   // Bits 2 for TX(bit0) and RX(bit1)
            mHermesLatches.Add( "FX_LP2_RESET_N", "2C8" );
            mHermesLatches.Add( "FX_LP1_TRANSFER_SIZE", "2A0" );     //write32 bit size to set for each fifo
            mHermesLatches.Add( "FX_LP2_TRANSFER_SIZE", "2A8" );
            mHermesLatches.Add( "FX_LP1_LP_RESET_N", "2B0" );     //write rest bit 0
            mHermesLatches.Add( "FX_LP2_LP_RESET_N", "2B8" );
            mHermesLatches.Add( "FX_LP1_TX_CLEAR", "230" );     // bit0
            mHermesLatches.Add( "FX_LP1_RX_CLEAR", "238" );
            mHermesLatches.Add( "FX_LP2_TX_CLEAR", "248" );
            mHermesLatches.Add( "FX_LP2_RX_CLEAR", "250" );
            mHermesLatches.Add( "FX_LP1_TRANSFER_STATUS", "240" );	   //32k transfer complete(external)
            mHermesLatches.Add( "FX_LP2_TRANSFER_STATUS", "258" );
            mHermesLatches.Add( "FX_TS_FLAG", "2E0" );     //getsfrom UONE
            mHermesLatches.Add( "FX_TS_IRQ", "2E8" );
            mHermesLatches.Add( "FX_SPI1_I", "290" );     //controls SX,SAUX1, SAUX2, DDC1(P1), SAUX3, DDC2(P2), BB1, BB2,
            mHermesLatches.Add( "FX_SPI2_I", "298" );	   // VST83X0(A&B), VST7110, CLOCK GEN, and U1
            mHermesLatches.Add( "FX_SYNC_REF10_CTRL", "280" );     // Bit0=0,FF4FF50F,Bit0=1 Sync enabled writable for troubleshooting
            mHermesLatches.Add( "FX_SYNC_REF10_STATUS", "288" );	   //Should be 8 pulses/sec FF4FF50F

            mHermesLatches.Add( "FX_TO_SX1_SEL", "180" );
            mHermesLatches.Add( "FX_TO_SX2_SEL", "188" );
            mHermesLatches.Add( "FX_TO_BB1_SEL", "190" );
            mHermesLatches.Add( "FX_TO_BB2_SEL", "198" );
            mHermesLatches.Add( "FX_TO_DRAM_P1_SEL", "1A0" );
            mHermesLatches.Add( "FX_TO_DRAM_P3_SEL", "1A8" );
            mHermesLatches.Add( "FX_TO_HOST_SEL", "1B0" );
            mHermesLatches.Add( "FX_HOST_FIFO_SEL", "4E0" );
            mHermesLatches.Add( "FX_HOST_FIFO_STATUS", "4E8" );
            mHermesLatches.Add( "FX_TO_ADJ_SEL", "1F8" );

            mHermesLatches.Add( "FX_DRQ_IC_BB1_SEL", "1B8" );
            mHermesLatches.Add( "FX_DRQ_IC_BB2_SEL", "1C0" );
            mHermesLatches.Add( "FX_DRQ_SX1_SEL", "1C8" );
            mHermesLatches.Add( "FX_DRQ_SX2_SEL", "1D0" );
            mHermesLatches.Add( "FX_DRQ_DRAM2_SEL", "1D8" );
            mHermesLatches.Add( "FX_DRQ_DRAM3_SEL", "1E0" );
            mHermesLatches.Add( "FX_DRQ_HOST_SEL", "1E8" );
            mHermesLatches.Add( "FX_DRQ_ADJ_SEL", "1F0" );

// POWER METERS

            mHermesLatches.Add( "FX_PM1_HOLDOFF", "300" );
            mHermesLatches.Add( "FX_PM1_MODE", "308" );
            mHermesLatches.Add( "FX_PM1_N", "310" );
            mHermesLatches.Add( "FX_PM1_THRESHOLD", "318" );
            mHermesLatches.Add( "FX_PM1_TRIG_DELAY", "320" );
            mHermesLatches.Add( "FX_PM1_COUNT[31:0]", "630" );       // Read
            mHermesLatches.Add( "FX_PM1_COUNT[39:32]", "638" );       // Read
            mHermesLatches.Add( "FX_PM1_LATCHED_COUNT_OUT[31:0]", "328" );       //Read
            mHermesLatches.Add( "FX_PM1_LATCHED_COUNT_OUT[38:32]", "348" );       //Read
            mHermesLatches.Add( "FX_PM1_LATCHED_PEAK_OUT", "600" );       // Read
            mHermesLatches.Add( "FX_PM1_IMM_IQ", "338" );        //Read
            mHermesLatches.Add( "FX_PM1_POWER_IN", "340" );       // Read
            mHermesLatches.Add( "FX_PM1_LATCHED_POWER_OUT[31:0]", "610" );       // Read
            mHermesLatches.Add( "FX_PM1_LATCHED_POWER_OUT[39:32]", "618" );       // Read
            mHermesLatches.Add( "FX_PM2_HOLDOFF", "360" );
            mHermesLatches.Add( "FX_PM2_MODE", "368" );
            mHermesLatches.Add( "FX_PM2_N", "370" );
            mHermesLatches.Add( "FX_PM2_THRESHOLD", "378" );
            mHermesLatches.Add( "FX_PM2_TRIG_DELAY", "380" );
            mHermesLatches.Add( "FX_PM2_COUNT[31:0]", "640" );       // Read
            mHermesLatches.Add( "FX_PM2_COUNT[39:32]", "648" );       // Read
            mHermesLatches.Add( "FX_PM2_LATCHED_COUNT_OUT[31:0]", "388" );       // Read
            mHermesLatches.Add( "FX_PM2_LATCHED_COUNT_OUT[38:32]", "3a8" );       // Read
            mHermesLatches.Add( "FX_PM2_LATCHED_PEAK_OUT", "608" );       // Read
            mHermesLatches.Add( "FX_PM2_IMM_IQ", "398" );       // Read
            mHermesLatches.Add( "FX_PM2_POWER_IN", "3A0" );       // Read
            mHermesLatches.Add( "FX_PM2_LATCHED_POWER_OUT[31:0]", "620" );       // Read
            mHermesLatches.Add( "FX_PM2_LATCHED_POWER_OUT[39:32]", "628" );       // Read
            mHermesLatches.Add( "FX_PM_REVISION", "350" ); 
            mHermesLatches.Add( "FX_PM1_SEL", "3B0" ); //human verified revision
            mHermesLatches.Add( "FX_PM2_SEL", "3B8" );

// Diag Latch section
            mHermesLatches.Add( "FX_DIAG_LATCH", "458" );       // Read/Write
            mHermesLatches.Add( "FX_FROMSX1_DATA[31:0]", "470" );       // Read
            mHermesLatches.Add( "FX_FROMSX1_DATA[43:32]", "478" );       // Read
            mHermesLatches.Add( "FX_FROMSX2_DATA[31:0]", "480" );       // Read
            mHermesLatches.Add( "FX_FROMSX2_DATA[43:32]", "488" );       // Read
            mHermesLatches.Add( "FX_BTBRX_DATA[31:0]", "490" );       // Read
            mHermesLatches.Add( "FX_BTBRX_DATA[43:32]", "498" );       // Read
            mHermesLatches.Add( "FX_SAUX2_DATA[31:0]", "4A0" );       // Read
            mHermesLatches.Add( "FX_SAUX2_DATA[35:32]", "4A8" );       // Read
            mHermesLatches.Add( "FX_SAUX3_DATA[31:0]", "4B0" );       // Read
            mHermesLatches.Add( "FX_RMB0_DATA[31:0]", "4C0" );       // Read
            mHermesLatches.Add( "FX_RMB0_DATA[35:32]", "4C8" );       // Read
            mHermesLatches.Add( "FX_RMB1_DATA[31:0]", "4D0" );       // Read
            mHermesLatches.Add( "FX_RMB1_DATA[35:32]", "4D8" );       // Read
            mHermesLatches.Add( "FX_capture_count", "3F0" );       // Read
            mHermesLatches.Add( "FX_TRIG_DIAG", "3E0" ); 
            mHermesLatches.Add( "FX_MARK_DIAG", "3E8" ); 
            mHermesLatches.Add( "FX_FBI_DIAG", "3F8" ); //human verified on MXG
            mHermesLatches.Add( "FX_FBI_CH0_BITSLIP", "568" ); //human verified on MXG 
            mHermesLatches.Add( "FX_FBI_CH1_BITSLIP", "570" );  // human verified on MXG
            mHermesLatches.Add( "FX_DCM_STATUS[2:0]", "5D8" );  //External
            mHermesLatches.Add( "FX_SLOTID", "5C" ); 
            // Used through names such as "FX: U1_TEST_REG", which the latch methods route to the
            // UONE component type, as they do FX_SLOTID.
            mHermesLatches.Add( "U1_TEST_REG", "40" );
            mHermesLatches.Add( "FX_PPC_RESET", "5E0" ); 
            mHermesLatches.Add( "FX_PPC_ADDR", "5E8" ); 
            mHermesLatches.Add( "FX_PPC_DATA_W", "5F0" ); 
            mHermesLatches.Add( "FX_PPC_DATA_R", "5F8" ); 
            mHermesLatches.Add( "FX_TEST_RESET_L", "3C0" ); 
            mHermesLatches.Add( "FX_TEST_START", "3C8" ); 
            mHermesLatches.Add( "FX_TEST_MODE", "3D0" ); 
            mHermesLatches.Add( "FX_TEST_DONE", "3D8" ); 
            mHermesLatches.Add( "FX_DRAM2_ERR[31:0]", "500" );       // Read
            mHermesLatches.Add( "FX_DRAM2_ERR[35:32]", "508" );       // Read
            mHermesLatches.Add( "FX_DRAM3_ERR[31:0]", "510" );       // Read
            mHermesLatches.Add( "FX_FROMSX1_ERR[31:0]", "518" );       // Read
            mHermesLatches.Add( "FX_FROMSX1_ERR[43:32]", "520" );       // Read
            mHermesLatches.Add( "FX_FROMSX2_ERR[31:0]", "528" );       // Read
            mHermesLatches.Add( "FX_FROMSX2_ERR[43:32]", "530" );       // Read
            mHermesLatches.Add( "FX_RMB0_ERR[31:0]", "538" );       // Read
            mHermesLatches.Add( "FX_RMB0_ERR[35:32]", "540" );       // Read
            mHermesLatches.Add( "FX_RMB1_ERR[31:0]", "548" );       // Read
            mHermesLatches.Add( "FX_RMB1_ERR[35:32]", "550" );       // Read
            mHermesLatches.Add( "FX_BTBRX_ERR[31:0]", "558" );       // Read
            mHermesLatches.Add( "FX_BTBRX_ERR[43:32]", "560" );       // Read
            mHermesLatches.Add( "FX_DYNAMIC_CHECK", "4B8" );  //(External)
            mHermesLatches.Add( "FX_DELAY_ADJUST_SEL[2:0]", "578" ); //human verified revision
            mHermesLatches.Add( "FX_DELAY_ADJUST[0]", "580" ); //human verified revision
            mHermesLatches.Add( "FX_DELAY_ADJUST[1]", "588" ); 
            mHermesLatches.Add( "FX_DELAY_ADJUST[2]", "590" ); 
            mHermesLatches.Add( "FX_DELAY_ADJUST[3]", "598" ); 
            mHermesLatches.Add( "FX_DELAY_ADJUST[4]", "5A0" ); 
            mHermesLatches.Add( "FX_DELAY_ADJUST[5]", "5A8" ); 
            mHermesLatches.Add( "FX_DELAY_ADJUST[6]", "5B0" ); 
            mHermesLatches.Add( "FX_DELAY_ADJUST[7]", "5B8" ); 
            mHermesLatches.Add( "FX_DELAY_ADJUST[8]", "5C0" ); 
            mHermesLatches.Add( "FX_DELAY_ADJUST[9]", "5C8" ); 
            mHermesLatches.Add( "FX_DELAY_ADJUST[10]", "5D0" ); 
            mHermesLatches.Add( "FX_DIFF[31:0]", "5E0" ); 
            mHermesLatches.Add( "FX_DIFF[43:32]", "5E8" ); 
            mHermesLatches.Add( "FX_SX_FLAG_SEL[3:0]", "2D0" );  //(External) 0 = VST8300, 1 = VST7110, > 8-15 FX_TS_FLAG
            mHermesLatches.Add( "FX_APP_SIG_IN", "460" ); 
            mHermesLatches.Add( "FX_APP_SIG_OUT", "468" ); 
            mHermesLatches.Add( "FX_IO_CLK_COUNT", "160" ); //human verified revision
            mHermesLatches.Add( "FX_USER_CLK_ENABLE", "4F0" );

//compLatch addresses
            mHermesLatches.Add( "INT_STATUS", "1" ); //human verified revision
            mHermesLatches.Add( "INT_ENABLE", "2" ); //human verified revision
            mHermesLatches.Add( "INT_CLEAR", "3" ); //human verified revision


            mHermesLatches.Add( "STATUS", "4" );
            mHermesLatches.Add( "FELD_MRK_DELAY", "5" );
            mHermesLatches.Add( "GASKET_CTRL", "6" );
            mHermesLatches.Add( "BB_RX_TRAIN_L", "7" );
            mHermesLatches.Add( "BB_RX_DIAG_DATA_L", "7" ); //human verified on MXG
            mHermesLatches.Add( "BB_RX_TRAIN_H", "8" );   //human verified on MXG
            mHermesLatches.Add( "BB_RX_DIAG_DATA_H", "8" );//human verified on MXG
            mHermesLatches.Add( "BB_TX_TRAIN_L", "A" ); //human verified on MXG
            mHermesLatches.Add( "BB_TX_TRAIN_H", "9" );//human verified on MXG
            mHermesLatches.Add( "SCRATCH_PAD", "1E" );
            mHermesLatches.Add( "VERSION", "1F" );//human verified on MXG
            mHermesLatches.Add( "NO_OP", "FFFF" );

            // FELD (Parasitic Waveform Generator)
            mHermesLatches.Add( "FELD_GATEA", "80" );
            mHermesLatches.Add( "FELD_GATEB", "81" );
            mHermesLatches.Add( "FELD_FILT1", "82" );
            mHermesLatches.Add( "FELD_FILT2", "83" );
            mHermesLatches.Add( "FELD_FMODE1", "84" );
            mHermesLatches.Add( "FELD_FMODE2", "85" );
            mHermesLatches.Add( "FELD_OFDM", "86" );
            mHermesLatches.Add( "FELD_MODEA", "87" );
            mHermesLatches.Add( "FELD_MF1A", "88" );
            mHermesLatches.Add( "FELD_FF1A", "89" );
            mHermesLatches.Add( "FELD_CF1A", "8A" );
            mHermesLatches.Add( "FELD_DF1A", "8B" );
            mHermesLatches.Add( "FELD_MF2A", "8C" );
            mHermesLatches.Add( "FELD_FF2A", "8D" );
            mHermesLatches.Add( "FELD_CF2A", "8E" );
            mHermesLatches.Add( "FELD_DF2A", "8F" );
            mHermesLatches.Add( "FELD_PNA", "90" );
            mHermesLatches.Add( "FELD_MTA", "91" );
            mHermesLatches.Add( "FELD_FTA", "92" );
            mHermesLatches.Add( "FELD_CTA", "93" );
            mHermesLatches.Add( "FELD_RTA", "94" );
            mHermesLatches.Add( "FELD_DTA", "95" );
            mHermesLatches.Add( "FELD_SQA", "96" );
            mHermesLatches.Add( "FELD_SIA", "97" );
            mHermesLatches.Add( "FELD_MAG0A", "98" );
            mHermesLatches.Add( "FELD_MAG1A", "99" );
            mHermesLatches.Add( "FELD_DCQ1A", "9A" );
            mHermesLatches.Add( "FELD_DCI1A", "9B" );
            mHermesLatches.Add( "FELD_DCQ2A", "9C" );
            mHermesLatches.Add( "FELD_DCI2A", "9D" );
            mHermesLatches.Add( "FELD_MODEB", "9E" );
            mHermesLatches.Add( "FELD_MF1B", "9F" );
            mHermesLatches.Add( "FELD_FF1B", "A0" );
            mHermesLatches.Add( "FELD_CF1B", "A1" );
            mHermesLatches.Add( "FELD_DF1B", "A2" );
            mHermesLatches.Add( "FELD_MF2B", "A3" );
            mHermesLatches.Add( "FELD_FF2B", "A4" );
            mHermesLatches.Add( "FELD_CF2B", "A5" );
            mHermesLatches.Add( "FELD_DF2B", "A6" );
            mHermesLatches.Add( "FELD_PNB", "A7" );
            mHermesLatches.Add( "FELD_MTB", "A8" );
            mHermesLatches.Add( "FELD_FTB", "A9" );
            mHermesLatches.Add( "FELD_CTB", "AA" );
            mHermesLatches.Add( "FELD_RTB", "AB" );
            mHermesLatches.Add( "FELD_DTB", "AC" );
            mHermesLatches.Add( "FELD_SQB", "AD" );
            mHermesLatches.Add( "FELD_SIB", "AE" );
            mHermesLatches.Add( "FELD_MAG0B", "AF" );
            mHermesLatches.Add( "FELD_MAG1B", "B0" );
            mHermesLatches.Add( "FELD_DCQ1B", "B1" );
            mHermesLatches.Add( "FELD_DCI1B", "B2" );
            mHermesLatches.Add( "FELD_DCQ2B", "B3" );
            mHermesLatches.Add( "FELD_DCI2B", "B4" );
            mHermesLatches.Add( "FELD_MTC", "B5" );
            mHermesLatches.Add( "FELD_FTC", "B6" );
            mHermesLatches.Add( "FELD_CTC", "B7" );
            mHermesLatches.Add( "FELD_RTC", "B8" );
            mHermesLatches.Add( "FELD_DTC", "B9" );
            mHermesLatches.Add( "FELD_CLOCK", "BA" );
            mHermesLatches.Add( "FELD_NOISE/CONFIG", "BB" );
            mHermesLatches.Add( "FELD_SEED", "BC" );
            mHermesLatches.Add( "FELD_MARK0", "BD" );
            mHermesLatches.Add( "FELD_MARK1", "BE" );
            mHermesLatches.Add( "FELD_TRIG", "BF" );
            mHermesLatches.Add( "FELD_CorePLL", "C0" );
            mHermesLatches.Add( "FELD_LvdsPLL", "C1" );
            mHermesLatches.Add( "FELD_DefaultsPLL", "C2" );


            // These status entries reuse the address strings C0 to C2 already given to the PLL
            // entries above, so either name reaches the same address.
            mHermesLatches.Add("FELD_STATUS_OVLD","C0" );
            mHermesLatches.Add("FELD_STATUS_P2B","C1" );
            mHermesLatches.Add("FELD_STATUS_DB","C2" );
            mHermesLatches.Add("FELD_STATUS_TB","C3" );
            mHermesLatches.Add("FELD_STATUS_P1B","C4" );
            mHermesLatches.Add("FELD_STATUS_P2A","C5" );
            mHermesLatches.Add("FELD_STATUS_DA","C6" );
            mHermesLatches.Add("FELD_STATUS_TA","C7" );
            mHermesLatches.Add("FELD_STATUS_P1A","C8" );
            mHermesLatches.Add("FELD_STATUS_FI","C9" );
            mHermesLatches.Add("FELD_STATUS_FO","CA" );
            mHermesLatches.Add("FELD_STATUS_U","CB" );
            mHermesLatches.Add("FELD_STATUS_BC","CC" );
            mHermesLatches.Add("FELD_STATUS_J","CD" );


            mHermesLatches.Add("DIAG_SRAM_TEST","0B");
            mHermesLatches.Add("DIAG_FELD_TEST","0C");
            mHermesLatches.Add("DIAG_LP_TEST","0D");
            mHermesLatches.Add("DIAG_SRAM0_ERR_CNT","10");
            mHermesLatches.Add("DIAG_SRAM1_ERR_CNT","11");
            mHermesLatches.Add("DIAG_SRAM2_ERR_CNT","12");
            mHermesLatches.Add("DIAG_FELD_ERR_CNT","13");
            mHermesLatches.Add("DIAG_SRAM_WRITE_ADDR","14");
            mHermesLatches.Add("DIAG_SRAM_WRITE_DATAL","15");
            mHermesLatches.Add("DIAG_SRAM_WRITE_DATAH","16");
            mHermesLatches.Add("DIAG_SRAM_WRITE_DATA_UPPER","17");
            mHermesLatches.Add("DIAG_SRAM_READ_ADDR","18");
            mHermesLatches.Add("DIAG_SRAM_READ_DATAL","19");
            mHermesLatches.Add("DIAG_SRAM_READ_DATAH","1A");
            mHermesLatches.Add("DIAG_SRAM_READ_DATA_UPPER","1B");
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int numUserFlatnessPoints
        {
            get
            {
                // The point count is parsed with the current culture; the setter sends the count
                // without any unit.
                return Convert.ToInt32(QueryDevice(":CORR:FLAT:POIN?"));
            }
            set
            {
                WriteDevice(string.Format(":CORR:FLAT:POIN {0}", value));
            }
        }

        public double getFlatnessCalFreq(int point)
        {
            // Returns the frequency of the given flatness point as the instrument reports it,
            // parsed with the invariant culture and not unit-converted.
            return Convert.ToDouble(QueryDevice(string.Format(":CORR:FLAT:FREQ? {0}", point)), CultureInfo.InvariantCulture); 
        }

        public void FlatnessCalPair(double freq_hz, double correction_dB)
        {
            // Sends one frequency and correction pair in Hz and dB with invariant formatting; 1e9
            // and -0.3 send ":CORR:FLAT:PAIR 1000000000,-0.3".
            WriteDevice(string.Format(CultureInfo.InvariantCulture, ":CORR:FLAT:PAIR {0},{1}", freq_hz, correction_dB));
            
        }
    }
}
