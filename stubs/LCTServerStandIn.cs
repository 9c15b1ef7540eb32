// Stand-in for the LCT server with the sender and receiving cards on its serial ports. The real server
// commands the hardware; this one keeps the cards' state in memory and answers from it, off the caller's thread.
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Nova.LCT.Message.Client
{
    public class LCTServerStandIn : ILCTServerBaseProxy
    {
        private readonly Dictionary<(string com, int sender, int port), int> _linkedPorts = new Dictionary<(string, int, int), int>();//linked ports, with the count of receiving cards on each
        private readonly Dictionary<(string, int, int, int, uint), byte> _scannerMemory = new Dictionary<(string, int, int, int, uint), byte>();

        public Dictionary<string, EquipmentInfo> EquipmentTable { get; } = new Dictionary<string, EquipmentInfo>();

        /// <summary>Puts senderCount sender cards of one module type on a serial port.</summary>
        public void AddSerialPort(string com, ushort moduleId, int senderCount)
        {
            EquipmentInfo equipment = new EquipmentInfo() { ModuleID = moduleId, EquipTypeCount = senderCount };
            for (int i = 0; i < senderCount; i++)
            {
                equipment.EquipmentInfoList.Add(new EquipmentInfo() { ModuleID = moduleId });
            }
            EquipmentTable[com] = equipment;
        }

        /// <summary>Links a port of a sender card, with scannerCount receiving cards chained on it.</summary>
        public void LinkPort(string com, int sender, int port, int scannerCount)
        {
            _linkedPorts[(com, sender, port)] = scannerCount;
        }

        public void ReadSenderData(string com, byte sender, uint address, int length, Action<byte[]> callback)
        {
            byte[] data = null;
            if (com != null && EquipmentTable.TryGetValue(com, out EquipmentInfo equipment) && sender < equipment.EquipTypeCount)
            {
                data = new byte[length];
                foreach (var link in _linkedPorts.Keys.Where(k => k.com == com && k.sender == sender))
                {
                    var (linkAddress, index, bit) = SenderLinkRegister.Locate(link.port);
                    if (linkAddress == address && index < length) { data[index] |= (byte)(1 << bit); }
                }
            }
            Answer(() => callback(data));
        }

        public void ReadScannerData(string com, byte sender, byte port, ushort scanner, uint address, int length, Action<byte[]> callback)
        {
            byte[] data = null;
            if (IsReachable(com, sender, port, scanner))
            {
                data = Enumerable.Range(0, length).Select(i => _scannerMemory.GetValueOrDefault((com, sender, port, scanner, address + (uint)i))).ToArray();
            }
            Answer(() => callback(data));
        }

        public void WriteScannerData(string com, byte sender, byte port, ushort scanner, uint address, byte[] data, Action<bool> callback)
        {
            bool reachable = IsReachable(com, sender, port, scanner);
            for (int i = 0; reachable && i < data.Length; i++)
            {
                _scannerMemory[(com, sender, port, scanner, address + (uint)i)] = data[i];
            }
            Answer(() => callback(reachable));
        }

        //answers come on the server's own thread
        private static void Answer(Action callback)
        {
            new Thread(() => callback()) { IsBackground = true }.Start();
        }

        //a receiving card answers only when its port is linked and its index is below that port's count
        private bool IsReachable(string com, int sender, int port, int scanner)
        {
            return _linkedPorts.TryGetValue((com, sender, port), out int scannerCount) && scanner < scannerCount;
        }
    }
}
