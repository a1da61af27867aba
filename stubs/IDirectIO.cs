// Stand-in for the outside I/O layer (Agilent.Etms.Drivers.Interfaces.IDirectIO) that the
// test-station program hands to every driver. Only the members the drivers call are declared.
using System.Collections.Generic;

namespace Agilent.Etms.Drivers.Interfaces
{
    public interface IDirectIO
    {
        double TimeOutmSec { get; set; }

        void WriteDevice(string command);

        void ReadDevice(ref string response);

        /// <summary>
        /// Writes the query, then adds each comma-separated field of the reply to the list, with
        /// spaces and quotes trimmed.
        /// </summary>
        void ReadDevice(string command, ref List<string> response);

        byte[] ReadBytes(int count);

        void WriteBytes(byte[] data);
    }
}
