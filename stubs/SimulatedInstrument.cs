// Plain stand-in for the instrument at the far end of the bus: an IDirectIO that records every
// command written and answers each query with the replies that its caller set. It holds no
// instrument data of its own, so every driver job runs here without a bus or a device.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Agilent.Etms.Drivers.Interfaces;

namespace Stubs
{
    public class SimulatedInstrument : IDirectIO
    {
        private readonly Dictionary<string, string[]> mReplies = new Dictionary<string, string[]>();
        private readonly Dictionary<string, int> mNextReply = new Dictionary<string, int>();
        // The reply to the last query written, with its newline terminator, until it is read.
        private string mPending;

        public SimulatedInstrument()
        {
            SetReply("*OPC?", "1");
        }

        /// <summary>
        /// Every command written, in order; a block written with WriteBytes is kept as text.
        /// </summary>
        public List<string> Written { get; } = new List<string>();

        public double TimeOutmSec { get; set; } = 2000;

        /// <summary>
        /// Sets what the instrument answers to a query. Several replies are given in turn,
        /// starting over after the last; no reply at all leaves the instrument silent.
        /// </summary>
        public void SetReply(string query, params string[] replies)
        {
            mReplies[Key(query)] = replies;
            mNextReply[Key(query)] = 0;
        }

        // A query matches regardless of case, of a leading colon and of the kind of quotes.
        private static string Key(string query)
        {
            return query.Trim().TrimStart(':').Replace('\'', '"').ToUpperInvariant();
        }

        public void WriteDevice(string command)
        {
            Written.Add(command);
            mPending = null;
            string[] replies;
            string key = Key(command);
            if (command.Contains("?") && mReplies.TryGetValue(key, out replies) && replies.Length > 0)
            {
                mPending = replies[mNextReply[key]] + "\n";
                mNextReply[key] = (mNextReply[key] + 1) % replies.Length;
            }
        }

        public void ReadDevice(ref string response)
        {
            WaitForReply(1);
            response = mPending.TrimEnd('\n');
            mPending = null;
        }

        public void ReadDevice(string command, ref List<string> response)
        {
            WriteDevice(command);
            string reply = "";
            ReadDevice(ref reply);
            foreach (string field in reply.Split(','))
                response.Add(field.Trim(' ', '"', '\''));
        }

        public byte[] ReadBytes(int count)
        {
            WaitForReply(count);
            byte[] bytes = Encoding.ASCII.GetBytes(mPending.Substring(0, count));
            mPending = mPending.Length == count ? null : mPending.Substring(count);
            return bytes;
        }

        public void WriteBytes(byte[] data)
        {
            Written.Add(Encoding.ASCII.GetString(data));
        }

        // As on a bus, a read that finds too little pending waits out the timeout, then throws.
        private void WaitForReply(int count)
        {
            if (mPending == null || mPending.Length < count)
            {
                Thread.Sleep((int)TimeOutmSec);
                throw new TimeoutException(string.Format("No reply within {0} ms", TimeOutmSec));
            }
        }
    }
}
