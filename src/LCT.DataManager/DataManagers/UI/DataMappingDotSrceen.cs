/*
 * Sends a two-byte mapping command to the one scanner position fixed at construction. Byte 0
 * carries the mapping position. Byte 1 combines an open or close flag in its top bits with a
 * colour bit mask in its low bits.
 */
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.Message.Client;

namespace Nova.LCT.GigabitSystem.UI
{
    /// <summary>
    /// 计数配置屏幕界面
    /// </summary>
    public enum MappingDotSrceen
    {
        /// <summary>
        /// 白色
        /// </summary>
        White = 0,

        /// <summary>
        /// 红色
        /// </summary>
        Red = 1,

        /// <summary>
        /// 绿色
        /// </summary>
        Green = 2,

        /// <summary>
        /// 蓝色
        /// </summary>
        Blue = 3
    }
    /// <summary>
    /// 映射点亮屏幕
    /// </summary>
    public class DataMappingDotSrceen
    {
        private readonly ILCTServerBaseProxy _serverProxy;
        /// <summary>
        /// Every command from this instance goes to this scanner position through MarsDataSend.
        /// </summary>
        private readonly ScanBoardPositionNew _scanBoardPositionNew;

        public DataMappingDotSrceen(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanPosNew)
        {
            _serverProxy = serverProxy;
            _scanBoardPositionNew = scanPosNew;
        }
        public void SendMappingDataToScan(byte mappingPos, bool isOpen, MappingDotSrceen mappingDot = MappingDotSrceen.White)
        {
            byte[] sendData = GetSendData(mappingPos, isOpen, mappingDot);
            MarsDataSend.SendCommandByScanner(_serverProxy, _scanBoardPositionNew, AddressMappingScanner.Scanner_MappingDotScreenAddr, "", sendData);
        }

        private byte[] GetSendData(byte mappingPos, bool isOpen, MappingDotSrceen mappingDot)
        {
            byte[] sendData = new byte[2];
            sendData[0] = mappingPos;
            byte mapSrceenColor;
            // Red, green and blue map to single bits 1, 2 and 4, and white is 7, all three
            // together. Any value outside the enum falls back to white.
            switch (mappingDot)
            {
                case MappingDotSrceen.White:
                    mapSrceenColor = 7;
                    break;
                case MappingDotSrceen.Red:
                    mapSrceenColor = 1;
                    break;
                case MappingDotSrceen.Green:
                    mapSrceenColor = 2;
                    break;
                case MappingDotSrceen.Blue:
                    mapSrceenColor = 4;
                    break;
                default:
                    mapSrceenColor = 7;
                    break;
            }

            // Opening sets only the top bit, while closing sets the top two bits. Red gives 0x81
            // when opened and 0xC1 when closed.
            if (isOpen)
            {
                sendData[1] = (byte)(0b10000000 | mapSrceenColor);
            }
            else
            {
                sendData[1] = (byte)(0b11000000 | mapSrceenColor);
            }
            return sendData;
        }
    }
}
