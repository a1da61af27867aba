/*
 * Declares what every driver offers on top of an IDirectIO: identity, status and error-queue
 * handling, reset and completion polling, and raw SCPI writes, reads and typed queries.
 */
using System.Collections.Generic;
using Agilent.Etms.Drivers.Interfaces;

namespace Agilent.Etms.MeasurementDrivers.Interfaces
{
    /// <summary>
    /// Any instrument: identity, errors, reset and raw I/O over an IDirectIO.
    /// </summary>
    public interface IInstrument
    {
        IDirectIO DirectIO { get; set; }
        string ModelNumber { get; }
        string SerialNumber { get; }
        string FWRev { get; }
        int TimeOut_ms { get; set; }

        void ClearStatus();
        void Reset();
        string GetError();
        string GetErrorText();
        int GetErrorNumber();
        void ClearErrorQueue();
        void ClearErrorQueue(bool writeToLogfile);
        /// <summary>
        /// The tests expect false rather than an exception when the instrument never answers, with
        /// the I/O timeout put back afterwards.
        /// </summary>
        bool OperationComplete();
        bool OperationComplete(int timeout_ms);

        void WriteDevice(string command);
        string ReadDevice();
        byte[] ReadBytes(int length);
        string QueryDevice(string command);
        void QueryDevice(string command, out int readBuf);
        void QueryDevice(string command, out double readBuf);
        /// <summary>
        /// Per the tests, reply values overwrite the list by index and are appended past its end,
        /// while surplus old items stay.
        /// </summary>
        void QueryDevice(string command, ref List<double> readBuf);
    }
}
