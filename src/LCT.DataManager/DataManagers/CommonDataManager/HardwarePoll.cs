/*
 * Decides whether one scanner is free by running the polling accessor's asynchronous register
 * check and blocking until it reports or the timeout passes. A timeout, a non-success result or an
 * exception each return false and log the polling parameters.
 */
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.PollingScannerRegister;
using Nova.LCT.GigabitSystem.Common;
using System.Threading;
using Nova.LCT.GigabitSystem.Log;
using Nova.LCT.Message.Client;

namespace LCT.DataManager.CommonDataManager
{
    /// <summary>
    /// 硬件轮询
    /// </summary>
    public static class HardwarePoll
    {
        /// <summary>
        /// 检查扫描板是否连接(老的判断接收卡是否有数据，可能会有延时。)
        /// </summary>
        /// <param name="serverProxy">服务端</param>
        /// <param name="scanBoardPosition">扫描板位置</param>
        /// <param name="timeout">轮询超时时间(扫描板总数越多，该时间应尽可能长)</param>
        /// <param name="interval">每次发送命令后的延时(一般为15ms)</param>
        /// <param name="executeCount">发送次数(一般为5次)</param>
        /// <returns>扫描板未被占用为true，扫描板被占用为false</returns>
        public static bool CheckScannerIsFree(ILCTServerBaseProxy serverProxy, ScanBoardPositionNew scanBoardPosition, int timeout, int interval, int executeCount)
        {
            AutoResetEvent pollAutoResetEvent = new AutoResetEvent(false);
            CheckResult pollResult = CheckResult.Success;
            string exMessage = string.Empty;
            // The position is narrowed by casts. A sender or port index of 256 would wrap to 0.
            PollingScannerRegisterAccessor.PackInfo packInfo = new PollingScannerRegisterAccessor.PackInfo()
            {
                Com = scanBoardPosition.SelectedPortName,
                Sender = (byte)scanBoardPosition.SenderIndex,
                Port = (byte)scanBoardPosition.PortIndex,
                Scanner = (ushort)scanBoardPosition.ScanBdIndex
            };
            new PollingScannerRegisterAccessor(serverProxy).ExcuteCheck(serverProxy, packInfo, interval, executeCount).Then(result =>
            {
                pollResult = result;
                pollAutoResetEvent.Set();
            }).Catch(ex =>
            {
                // The message is recorded and the event is still signalled, so an exception ends
                // the wait early instead of running out the timeout.
                exMessage = ex.Message;
                pollAutoResetEvent.Set();
                SystemLogCtrl.Error("HardwarePoll >> CheckScannerIsFree >> " + ex.Message);
            });

            if (!pollAutoResetEvent.WaitOne(timeout) || pollResult != CheckResult.Success || !string.IsNullOrEmpty(exMessage))
            {
                SystemLogCtrl.Error($"HardwarePoll >> CheckScannerIsFree >> 轮训详情：{scanBoardPosition.SelectedPortName}-{scanBoardPosition.SenderIndex}-{scanBoardPosition.PortIndex}-{scanBoardPosition.ScanBdIndex}-{timeout}-{interval}-{executeCount}");
                // pollResult is still Success when no result arrived, whether the wait timed out
                // or the exception path ran. That case is logged with the timeout message.
                if (pollResult == CheckResult.Success)
                {
                    SystemLogCtrl.Error($"HardwarePoll >> CheckScannerIsFree >> 轮训超时！ ");
                }
                else
                {
                    SystemLogCtrl.Error("HardwarePoll >> CheckScannerIsFree >> 轮训失败：" + pollResult.ToString());
                }
                return false;
            }
            return true;
        }

    }
}
