// Stand-in for the LCT server client's proxy interface (Nova.LCT.Message.Client): only the members this library calls.
using Nova.LCT.GigabitSystem.Common;
using System;
using System.Collections.Generic;

namespace Nova.LCT.Message.Client
{
    public interface ILCTServerBaseProxy
    {
        /// <summary>Equipment on each serial port, keyed by the port's name.</summary>
        Dictionary<string, EquipmentInfo> EquipmentTable { get; }

        /// <summary>Reads a sender card's registers; the callback gets null when the card does not answer.</summary>
        void ReadSenderData(string com, byte sender, uint address, int length, Action<byte[]> callback);

        /// <summary>Reads a receiving card's registers; the callback gets null when the card does not answer.</summary>
        void ReadScannerData(string com, byte sender, byte port, ushort scanner, uint address, int length, Action<byte[]> callback);

        /// <summary>Writes a receiving card's registers; the callback gets false when the card does not answer.</summary>
        void WriteScannerData(string com, byte sender, byte port, ushort scanner, uint address, byte[] data, Action<bool> callback);
    }
}
