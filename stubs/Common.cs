// Stand-in for the controller SDK's common types (Nova.LCT.GigabitSystem.Common): only the members this library calls.
using System.Collections.Generic;
using System.Linq;

namespace Nova.LCT.GigabitSystem.Common
{
    /// <summary>Equipment on a serial port: one entry per sender card, all of one module type.</summary>
    public class EquipmentInfo
    {
        public ushort ModuleID { get; set; }
        public int EquipTypeCount { get; set; }
        public List<EquipmentInfo> EquipmentInfoList { get; } = new List<EquipmentInfo>();
    }

    public static class CustomTransform
    {
        private static readonly Dictionary<ushort, int> PortNumbers = new Dictionary<ushort, int>()
        {
            { 0x7301, 4 },
            { 0x7310, 16 },
            { 0x7320, 20 }
        };

        /// <summary>Number of ports of a sender card's module type; 0 for an unknown type.</summary>
        public static int GetPortNumber(ushort moduleId)
        {
            return PortNumbers.TryGetValue(moduleId, out int portNumber) ? portNumber : 0;
        }
    }

    public class ScreenPortAddrInfo
    {
        public byte SenderIndex { get; set; }
        public byte PortIndex { get; set; }
    }

    public class ScreenSenderAddrInfo
    {
        public byte SenderIndex { get; set; }
    }

    public interface ILEDDisplayInfo
    {
        void GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> portAddrInfos);
        void GetScreenSenderAddrInfo(out List<ScreenSenderAddrInfo> senderAddrInfos);
    }

    /// <summary>A display fed by the given (sender, port) pairs of one serial port.</summary>
    public class LEDDisplayInfo : ILEDDisplayInfo
    {
        private readonly List<(byte sender, byte port)> _ports;

        public LEDDisplayInfo(params (byte sender, byte port)[] ports)
        {
            _ports = ports.ToList();
        }

        public void GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> portAddrInfos)
        {
            portAddrInfos = _ports.Select(p => new ScreenPortAddrInfo() { SenderIndex = p.sender, PortIndex = p.port }).ToList();
        }

        public void GetScreenSenderAddrInfo(out List<ScreenSenderAddrInfo> senderAddrInfos)
        {
            senderAddrInfos = _ports.Select(p => p.sender).Distinct().Select(s => new ScreenSenderAddrInfo() { SenderIndex = s }).ToList();
        }
    }

    /// <summary>A physical display: its displays on each serial port.</summary>
    public class PhysicalDisplayInfo
    {
        public Dictionary<string, List<ILEDDisplayInfo>> LedInfoDic { get; } = new Dictionary<string, List<ILEDDisplayInfo>>();
    }
}
