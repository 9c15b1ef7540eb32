// Stand-in for the controller SDK's sender port link reader (Nova.LCT.GigabitSystem.HWConfigAccessor): only the members
// this library calls. It reads the sender card's link register through the server proxy.
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using System;
using System.Collections.Generic;

namespace Nova.LCT.GigabitSystem.HWConfigAccessor
{
    /// <summary>Where a sender card keeps each port's link flag: ports 0-15 in the low nibbles of four bytes of one register, ports 16 on four to a byte of another.</summary>
    internal static class SenderLinkRegister
    {
        public const uint Address = 0x02000000;
        public const int Length = 512;
        public const uint Address16 = 0x02010000;
        private static readonly int[] GroupIndex = { 31, 159, 294, 295 };

        public static (uint address, int index, int bit) Locate(int port)
        {
            return port < 16 ? (Address, GroupIndex[port / 4], port % 4) : (Address16, (port - 16) / 4, port % 4);
        }
    }

    public class SenderPortStatus
    {
        public List<bool> LinkList { get; } = new List<bool>();
    }

    public class SenderPortLinkStatusAccessor
    {
        private readonly ILCTServerBaseProxy _serverProxy;

        public SenderPortLinkStatusAccessor(ILCTServerBaseProxy serverProxy)
        {
            _serverProxy = serverProxy;
        }

        /// <summary>Reads the link flags of one sender card; the callback gets an empty list when the card does not answer.</summary>
        public void GetSenderPortLinkStateByComSenderIndex(string com, int senderIndex, Action<List<SenderPortStatus>> callback)
        {
            List<SenderPortStatus> result = new List<SenderPortStatus>();
            if (com == null || !_serverProxy.EquipmentTable.TryGetValue(com, out EquipmentInfo equipment)) { callback(result); return; }
            int portCount = CustomTransform.GetPortNumber(equipment.ModuleID);
            _serverProxy.ReadSenderData(com, (byte)senderIndex, SenderLinkRegister.Address, SenderLinkRegister.Length, low =>
                _serverProxy.ReadSenderData(com, (byte)senderIndex, SenderLinkRegister.Address16, (portCount + 3) / 4, high =>
                {
                    if (low != null && high != null)
                    {
                        SenderPortStatus status = new SenderPortStatus();
                        for (int port = 0; port < portCount; port++)
                        {
                            var (address, index, bit) = SenderLinkRegister.Locate(port);
                            byte[] register = address == SenderLinkRegister.Address ? low : high;
                            status.LinkList.Add(((register[index] >> bit) & 1) == 1);
                        }
                        result.Add(status);
                    }
                    callback(result);
                }));
        }
    }
}
