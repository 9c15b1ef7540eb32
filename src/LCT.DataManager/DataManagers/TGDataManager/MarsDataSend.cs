/*
 * Turns the server proxy's callback-based sender reads and receiving-card writes into blocking
 * calls: each starts the request, waits on an AutoResetEvent that the callback sets, and logs and
 * returns null or false when the wait times out or the answer is empty. The timeout constants here
 * multiply to the default 1000 ms wait.
 */
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Message.Client;
using System.Threading;

namespace LCT.DataManager.TGDataManager
{
    /// <summary>
    /// 命令超时时间(ms)
    /// </summary>
    public static class SendTimeOut
    {
        /// <summary>
        /// Multiplied by TIMEOUT_MULTIPLE_TEN: 100 × 10 = 1000 ms.
        /// </summary>
        public const int SENDER_SIMPLYCOMMAND_TIMEOUT = 100;//发送卡简单命令
    }

    /// <summary>
    /// 超时时间倍数
    /// </summary>
    public static class SendTimeOutMulyiple
    {
        public const int TIMEOUT_MULTIPLE_TEN = 10;
    }

    /// <summary>
    /// 接收卡寄存器地址
    /// </summary>
    public static class AddressMappingScanner
    {
        public const uint Scanner_MappingDotScreenAddr = 0x0A000100;//映射点亮屏幕
    }

    /// <summary>
    /// 通过服务端收发发送卡、接收卡命令
    /// </summary>
    public static class MarsDataSend
    {
        /// <summary>
        /// 读取发送卡数据
        /// </summary>
        /// <returns>读取的数据，无应答为null</returns>
        public static byte[] ReceiveCommandBySender(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBoardPosition, uint address, string commandName, int length, int timeout = SendTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, int multiple = SendTimeOutMulyiple.TIMEOUT_MULTIPLE_TEN)
        {
            // The callback may run on another thread, so the caller blocks on this event until it
            // fires.
            AutoResetEvent locker = new AutoResetEvent(false);
            byte[] backdata = null;
            // SenderIndex is cast to byte, so only its low 8 bits reach the server.
            serverProxy.ReadSenderData(scanBoardPosition.SelectedPortName, (byte)scanBoardPosition.SenderIndex, address, length, data => { backdata = data; locker.Set(); });
            // A timeout and a null reply take the same path, so callers see null for both.
            if (!locker.WaitOne(timeout * multiple) || backdata == null)
            {
                LogNoAnswer("ReceiveCommandBySender", commandName, scanBoardPosition);
                return null;
            }
            return backdata;
        }

        /// <summary>
        /// 向接收卡写数据
        /// </summary>
        /// <returns>接收卡应答为true</returns>
        public static bool SendCommandByScanner(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBoardPosition, uint address, string commandName, byte[] data)
        {
            AutoResetEvent locker = new AutoResetEvent(false);
            bool answered = false;
            serverProxy.WriteScannerData(scanBoardPosition.SelectedPortName, (byte)scanBoardPosition.SenderIndex, (byte)scanBoardPosition.PortIndex, (ushort)scanBoardPosition.ScanBdIndex, address, data, ok => { answered = ok; locker.Set(); });
            // Unlike the read, the wait here is fixed at 1000 ms, and a false from the callback
            // counts as no answer.
            if (!locker.WaitOne(SendTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT * SendTimeOutMulyiple.TIMEOUT_MULTIPLE_TEN) || !answered)
            {
                LogNoAnswer("SendCommandByScanner", commandName, scanBoardPosition);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Logs the card position as com-sender-port-card, e.g. COM1-1-2-0.
        /// </summary>
        private static void LogNoAnswer(string method, string commandName, ScanBoardPositionNew pos)
        {
            SystemLogCtrl.Error($"MarsDataSend >> {method} >> {commandName} 无应答：{pos.SelectedPortName}-{pos.SenderIndex}-{pos.PortIndex}-{pos.ScanBdIndex}");
        }
    }
}
