/*
 * Adds source-instrument behaviour to the instrument base: option discovery, locally held settings
 * and a power-on preset sequence. Option data is fetched from the instrument on first use and
 * cached per instance, as a list through Options and as raw text through GetOptionString, so later
 * option changes on the instrument are not seen. Amplitude, frequency, vernier, modulation and RF
 * state are kept only in fields here, and setting them sends no command. PowerOnPreset writes
 * preset setup commands, waits, then polls *OPC? through the base class before logging success or
 * rethrowing.
 */
using System;
using System.Collections.Generic;
using Agilent.Etms.Drivers.Interfaces;
using Agilent.Etms.MeasurementDrivers.Interfaces;
using Agilent.Apa.MfgTools.MfgUtils;

namespace Agilent.Etms.MeasurementDrivers.SS
{
    public class SourceDutBase : InstrumentBase, ISourceDut
    {
        public SourceDutBase(IDirectIO directIO)
            : base(directIO)
        {

        }

        #region Public Methods
        /// <summary>
        /// Reading Options here triggers the one-time option query, and List.Contains is an exact,
        /// case-sensitive match against each cached entry.
        /// </summary>
        public virtual bool OptionPresent(string option)
        {
            if (Options.Contains(option))
                return true;
            else
                return false;
        }

        //Queries the installed options and stores them in a list
        List<string> mOptions;
        public List<string> Options
        {
            get
            {
                // The option list is read once and cached, so OptionPresent queries the instrument
                // only on first use. A read that fails caches nothing.
                if (mOptions == null)
                {
                    List<string> options = new List<string>();
                    DirectIO.ReadDevice("diag:info:opt?", ref options);
                    mOptions = options;
                }
                return mOptions;
            }
        }

        string mOptionString;
        /// <summary>
        /// This cache is kept apart from mOptions, so using both Options and GetOptionString sends
        /// two option queries over an instance's life.
        /// </summary>
        public string GetOptionString()
        {
            if (mOptionString == null)
            {
                mOptionString = this.QueryDevice("DIAG:INFO:OPT?");
            }
            return mOptionString;
        }


        double mAmplitude_dBm;
        /// <summary>
        /// The value is only stored in the field, and no command reaches the instrument when it is
        /// set.
        /// </summary>
        public virtual double Amplitude_dBm
        {
            set { this.mAmplitude_dBm = value; }
            get { return this.mAmplitude_dBm; }
        }


        public void ApplyDutState(Dictionary<string, string> state)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        double mFrequency_MHz;
        public virtual double Frequency_MHz
        {
            set { this.mFrequency_MHz = value; }
            get { return this.mFrequency_MHz; }
        }

        VernierLevelEnum mVernier;
        public virtual double GetVernier(VernierLevelEnum vernier)
        {
            return (int)mVernier;
        }

        public virtual void SetVernier(VernierLevelEnum vernier)
        {
            mVernier = vernier;
        }

        public virtual double MaxFrequency_MHz
        {
            get { return (0.0); }
        }

        public virtual double MinFrequency_MHz
        {
            get { return (0.0); }
        }

        bool mModulationState;
        public virtual bool ModulationState
        {
            set { mModulationState = value;}
            get { return mModulationState;}
        }


        public virtual void PowerOnPreset()
        {
            LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Log,"Presetting DUT ...",30);
            try
            {
                // Confiure for 'Smart' Preset
                this.WriteDevice("SYST:PON:TYPE PRESET");
                this.WriteDevice("SYST:PRES:TYPE NORMAL");

                //Restart IO and server. This is similar to cycling the power on the instrument.
                this.WriteDevice("SERV:PRODUCTION:PUP");

                // Wait for preset to complete. This takes some time on slow units.
                System.Threading.Thread.Sleep(30000);
                
                // The fixed 30 s sleep comes first, and then OperationComplete polls with 100 ms
                // reads for about 90 s more, so the worst case is roughly two minutes.
                if (!this.OperationComplete(90000))
                    throw new Exception("Instrument never returned from PowerOnPreset");

                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Log, "DUT Preset");
            }
            catch (Exception ex)
            {
                // Both IO failures and the timeout thrown above pass through here and are logged,
                // then thrown again to the caller.
                LoggingUtils.WriteTextBasedOnVerbosity(LogVerbosityEnum.Log, String.Format("DUT Preset Failed Exception:{0}",ex.Message));
                throw ex;
            }
        }

        bool mRFState;
        public virtual bool RFState
        {
            set { this.mRFState = value; }
            get { return this.mRFState; }
        }
        #endregion
    }
}
