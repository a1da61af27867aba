using System.ComponentModel;
using System;
using System.Collections.Generic;
using Agilent.Etms.Drivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.Etms.MeasurementDrivers.SS
{   
	public class InstrumentBase : IInstrument
	{
        #region Public Properties

        private IDirectIO mDirectIO;

        string mModelNumber;
        string mSerialNumber;
        string mFWRev;
        string mIdnString;

        // This class is intended to be the base class for all SS MSDs and EXs.
        // The following properties are references needed by all.
        public IDirectIO DirectIO { get { return mDirectIO; } set { mDirectIO = value; } }


		#endregion

		#region Constructors

        public InstrumentBase(IDirectIO directIO)
        {
            this.DirectIO = directIO;
        }

		#endregion

        #region "Access to ScpiServices through IDirectIO (Migration layer)"

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        string IdnString
        {
            get
            {
                // The *IDN? reply is fetched once and cached for the life of this object, so later
                // model, serial and firmware reads cost no I/O.
                if (mIdnString == null)
                    mIdnString = this.QueryDevice("*IDN?");
                return mIdnString;
            }
        }


        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string ModelNumber
        {
            get
            {
                // The *IDN? reply is comma separated, and field 1 holds the model. A reply with
                // fewer fields gives "0" instead of throwing.
                string[] splitArray = IdnString.Split(',');

                try
                {
                    mModelNumber = splitArray[1].Trim();
                }
                catch (Exception)
                {
                    // Set to 0 if Split does not work or index does not exist.
                    mModelNumber = "0";
                }

                return mModelNumber;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string SerialNumber
        {
            get
            {
                // Field 2 of the *IDN? reply holds the serial number. "0" is returned when that
                // field is absent.
                string[] splitArray = IdnString.Split(',');

                try
                {
                    mSerialNumber = splitArray[2].Trim();
                }
                catch (Exception)
                {
                    // Set to 0 if Split does not work or index does not exist.
                    mSerialNumber = "0";
                }

                return mSerialNumber;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string FWRev
        {
            get
            {
                // Field 3 of the *IDN? reply holds the firmware revision. "0" is returned when
                // that field is absent.
                string[] splitArray = IdnString.Split(',');

                try
                {
                    mFWRev = splitArray[3].Trim();
                }
                catch (Exception)
                {
                    // Set to 0 if Split does not work or index does not exist.
                    mFWRev = "0";
                }

                return mFWRev;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int TimeOut_ms
        {
            get
            {
                
                // The value is converted with Convert.ToInt32, so a fractional timeout from
                // DirectIO is rounded to the nearest whole millisecond.
                return Convert.ToInt32(DirectIO.TimeOutmSec);
            }
            set
            {
                DirectIO.TimeOutmSec = value;
            }
        }

        
        #region "Provide Wrappers around ScpiServices 'Device' commands"

        public virtual void ClearStatus()
        {
            this.WriteDevice("*CLS");
        }

        public virtual void Reset()
        {
            // *OPC? is sent and read after *RST so this call blocks until the reset has finished.
            // It is still bounded by the current I/O timeout.
            this.WriteDevice("*RST");
            this.WriteDevice("*OPC?");
            this.ReadDevice();
        }

        public virtual string GetError()
        {
            return this.QueryDevice(":SYST:ERR?");
        }

        public virtual string GetErrorText()
        {
            string errorString = "";

            string error = this.GetError();
            try
            {
                // The text after the first comma of the :SYST:ERR? reply is returned. An empty
                // string is returned if the reply has no comma.
                errorString = error.Split(',')[1];
            }
            catch { }
            return errorString;
        }

        public virtual int GetErrorNumber()
        {
            int errorNumber = 0;

            string error = this.GetError();
            try
            {
                // The number before the first comma is parsed. If it cannot be parsed, 0 is
                // returned, which is the same value as "no error".
                errorNumber = Convert.ToInt32(error.Split(',')[0]);
            }
            catch { }
            return errorNumber;
        }

        public virtual void ClearErrorQueue()
        {
            ClearErrorQueue(false);
        }

        public virtual void ClearErrorQueue(bool writeToLogfile)
        {
            string error;
            int errorNumber = 0;
            do
            {
                error = this.GetError();
                // Each queue entry is logged before it is parsed, so the final no-error entry is
                // logged too when logging is on.
                if (writeToLogfile) LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Log, error);
                try
                {
                    // The loop stops at the first entry whose number is 0, or whose number cannot
                    // be parsed. An unparsable reply therefore ends the loop instead of spinning
                    // forever.
                    errorNumber = Convert.ToInt32(error.Split(',')[0]);
                }
                catch
                {
                    errorNumber = 0;
                }
            } while (errorNumber != 0);
        }
         
        /// <summary>
        /// Performs an "*OPC?" query and reads the OPC response.
        /// Returns true if *OPC? returns without and exeptions.
        /// If *OPC? generates an exception this function returns false
        /// </summary>
        /// <returns>A bool value indicating that the OPC was succesfull.  A true indicates that the OPC? query returned before the apa timeout.</returns>
        public virtual bool OperationComplete()
        {
            try
            {
                // The response content is ignored. Any reply within the current timeout counts as
                // complete, and any exception gives false.
                this.QueryDevice("*OPC?");
                return true;
            }
            catch    // swallow the time out exception
            {
                // The model is logged only as already read: asking *IDN? of a stalled instrument
                // would throw here, or read the pending *OPC? reply as the ID.
                LoggingUtils.logErrorMessage("InstrumentDriverBase.cs", mModelNumber + " timeout occured in *OPC? query");
                return false;
            }
        }

        /// <summary>
        /// Sends an "*OPC?" then reads the OPC response.
        /// Returns true if *OPC? returns without and exeptions.
        /// This function will temporarially change the timeout setting to 100 ms and
        /// will set it back to the origional value before returning.
        /// Note this function should be used when the command being executed has a long timeout
        /// e.g. *RST, PowerOnPreset.  
        /// If *OPC? generates an exception this function returns false
        /// </summary>
        /// <param name="timeout_ms">The function will wait a total of approximtaly this many milliseconds for the operation to complete.
        /// The resolution is 100ms.  This value should be greater than the TimeOut_ms</param>
        /// <returns>A bool value indicating that the OPC was succesfull.  A true indicates that the OPC? query returned before the apa timeout.</returns>
        public virtual bool OperationComplete(int timeout_ms)
        {
            // Polls *OPC? with a 100 ms I/O timeout until one read succeeds or timeout_ms has
            // passed. The query is written once, and later passes only retry the read, so a
            // timed-out read keeps waiting on the same pending response. For example, timeout_ms
            // 90000 allows roughly 900 read attempts of about 100 ms each.
            DateTime startTime = DateTime.Now;
            TimeSpan elapsedTime = new TimeSpan();
            bool writeDone = false;
            bool readDone = false;
            // The caller's timeout is saved here and put back after the loop, so the short 100 ms
            // polling timeout never outlives this call.
            int callerTimeOut_ms = this.TimeOut_ms;
            this.TimeOut_ms = 100;

            // The elapsed time is checked only between attempts, so the total wait can run past
            // timeout_ms by about one read timeout.
            while (!readDone && elapsedTime.TotalMilliseconds<timeout_ms)
            {
                try
                {
                    if (!writeDone)
                    {
                        this.WriteDevice("*OPC?");
                        writeDone = true;
                    }

                    this.ReadDevice();
                    readDone = true;
                }
                catch {} // swallow the time out exception
                elapsedTime = DateTime.Now - startTime;
            }
            this.TimeOut_ms = callerTimeOut_ms;

            // Logs only when the limit was passed. The return value comes from readDone, so a read
            // that finishes on the last pass still returns true.
            if (elapsedTime.TotalMilliseconds > timeout_ms)
            {
                LoggingUtils.logErrorMessage("InstrumentDriverBase.cs", mModelNumber+ " timeout occured in *OPC? query");
            }
            return readDone;
        }

                
        /// <summary>
        /// This function sends the passed in SCPI command to the instrument via DirectIO.WriteDevice
        /// </summary>
        /// <param name="command">Instrument command to be sent over to DUT. (input) String</param>     
        /// <returns>None</returns>
        public virtual void WriteDevice(string command)
        {
            DirectIO.WriteDevice(command);
        }
        
        /// <summary>
        /// This function reads a response from the instrument via DirectIO.ReadDevice.
        /// </summary>
        /// <returns>The response as a string type</returns>
        public virtual string ReadDevice()
        {
            string response = "";
            DirectIO.ReadDevice(ref response);
            return response;
        }


        /// <summary>
        /// This function reads the specified number of bytes from the instrument via DirectIO.ReadBytes
        /// </summary>
        /// <param name="length">The number of bytes to read back from the UUT. (input) int</param>
        /// <returns> Data read from the UUT, in raw byte array format. [0] is the first byte, [length-1] is the last
        /// byte. </returns>   
        public virtual byte[] ReadBytes(int length)
        {
            return DirectIO.ReadBytes(length);
        }
        
        /// <summary>
        /// This function sends the passed in SCPI command to the instrument via DirectIO, then reads the response. The command must produce a response otherwise an error will occur.
        /// </summary>
        /// <param name="command">The SCPI command to send to the device.</param>
        /// <returns>The response of the query as a string type</returns>
        public virtual string QueryDevice(string command)
        {
            string response = "";

            // The write and the read go straight to DirectIO, so a command that produces no reply
            // fails at the read with whatever error DirectIO raises.
            DirectIO.WriteDevice(command);
            DirectIO.ReadDevice(ref response);
            
            return response;
        }

        /// <summary>
        /// This function sends the passed in SCPI command to the instrument via DirectIO, then reads the response. The command must produce a response otherwise an error will occur.
        /// </summary>
        /// <param name="command">The SCPI command to send to the device.</param>
        /// <param name="readBuf">The response converted to int.</param>
        /// <returns>None</returns>
        public virtual void QueryDevice(string command, out int readBuf)
		{
            // The reply goes through Convert.ToInt32, so non-integer text throws.
            readBuf = Convert.ToInt32(this.QueryDevice(command));
		}


        /// <summary>
        /// This function sends the passed in SCPI command to the instrument via DirectIO, then reads the response. The command must produce a response otherwise an error will occur.
        /// </summary>
        /// <param name="command">The SCPI command to send to the device.</param>
        /// <param name="readBuf">The response converted to double.</param>
        /// <returns>None.</returns>
		public virtual void QueryDevice(string command, out double readBuf)
		{
			// InvariantCulture makes parsing always expect '.' as the decimal separator, whatever
			// the host locale is.
			readBuf = Convert.ToDouble(this.QueryDevice(command),System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// This function sends the passed in SCPI command to the instrument via 
        /// DirectIO, then reads the response. The command must produce a response otherwise   
        /// an error will occur.
        /// </summary>
        /// <param name="command">The SCPI command to send to the device.(input)string</param>
        /// <param name="readBuf"> List to store the response data. (output) List'double'</param>
        /// <returns>None</returns>
        public virtual void QueryDevice(string command, ref List<double> readBuf)
        {
            int i = 0;
            string response = this.QueryDevice(command);
            // readBuf is filled by index, and values past its length are added. Elements past the
            // reply length are left unchanged.
            string[] splitItems = response.Split(',');


            foreach (string splitItem in splitItems)
            {
                double value = Convert.ToDouble(splitItem, System.Globalization.CultureInfo.InvariantCulture);
                if (i < readBuf.Count) readBuf[i] = value; else readBuf.Add(value);
                i++;
            }
        }

        #endregion

        #endregion
    }
}
