/*
 * Finds the first linked sender port on a com port and probes for live scanners by turning
 * asynchronous accessor callbacks into blocking calls. Each call waits on an AutoResetEvent with a
 * timeout. Both GetFirstLinkScanBdPos overloads try sender indexes in ascending order through
 * GetSenderLink, and report the first sender whose port list contains a linked port, with scanner
 * index 0. GetAliveScan waits for the first alive scanner reported by the polling accessor.
 * GetSenderLinkList reads port link flags synchronously through SenderPortLinkAccessor.
 */
using LCT.DataManager.CommonDataManager.Mode;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using Nova.LCT.GigabitSystem.PollingScannerRegister;
using Nova.LCT.Message.Client;
using System;
using System.Collections.Generic;
using System.Threading;

namespace LCT.DataManager.CommonDataManager
{
    /// <summary>
    /// 硬件连接
    /// </summary>
    public class HardWareFirstLink
    {
        /// <summary>
        /// 根据com口获取首个连接的接收卡
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="selectedPortName"></param>
        /// <param name="senderCount"></param>
        /// <returns></returns>
        public ScanBoardPositionNew GetFirstLinkScanBdPos(ILCTServerBaseProxy serverProxy, string selectedPortName, int senderCount)
        {
            // If no sender has a linked port, this default-constructed position is returned
            // unchanged.
            ScanBoardPositionNew scanBoardPosition = new ScanBoardPositionNew();

            // Each GetSenderLink call can block for up to one second. With four senders and no
            // links, the loop can therefore take about four seconds.
            for (int senderIndex = 0; senderIndex < senderCount; senderIndex++)
            {
                int portIndex = GetSenderLink(serverProxy, selectedPortName, senderIndex);
                if (portIndex != -1)
                {
                    scanBoardPosition.SelectedPortName = selectedPortName;
                    scanBoardPosition.SenderIndex = senderIndex;
                    // Scanner index 0 is used for the position found, so the result points at the
                    // first receiving card on that port.
                    scanBoardPosition.PortIndex = portIndex; scanBoardPosition.ScanBdIndex = 0;
                    return scanBoardPosition;
                }
            }
            return scanBoardPosition;
        }
        /// <summary>
        /// 根据com口获取首个连接的接收卡
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="selectedPortName"></param>
        /// <param name="scanBoardPositionNew"></param>
        public bool GetFirstLinkScanBdPos(ILCTServerBaseProxy serverProxy, string selectedPortName, out ScanBoardPositionNew scanBoardPositionNew)
        {
            scanBoardPositionNew = new ScanBoardPositionNew();
            // A missing proxy, missing table or unknown com port returns false, with an empty
            // position in the out parameter.
            if (serverProxy == null || serverProxy.EquipmentTable == null || !serverProxy.EquipmentTable.ContainsKey(selectedPortName))
            { return false; }
            // The number of senders to try comes from EquipTypeCount of this com port's equipment
            // entry.
            int senderCount = serverProxy.EquipmentTable[selectedPortName].EquipTypeCount;
            for (int senderIndex = 0; senderIndex < senderCount; senderIndex++)
            {
                int portIndex = GetSenderLink(serverProxy, selectedPortName, senderIndex);
                if (portIndex != -1)
                {
                    scanBoardPositionNew.SelectedPortName = selectedPortName;
                    scanBoardPositionNew.SenderIndex = senderIndex;
                    scanBoardPositionNew.PortIndex = portIndex; scanBoardPositionNew.ScanBdIndex = 0;
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 存活扫描屏
        /// </summary>
        /// <param name="serverProxy"></param>
        /// <param name="selectedPortName"></param>
        /// <param name="ledDisplay"></param>
        /// <returns></returns>
        public static PollingScannerRegisterAccessor.PackInfo GetAliveScan(ILCTServerBaseProxy serverProxy, string selectedPortName, ILEDDisplayInfo ledDisplay)
        {
            AutoResetEvent locker = new AutoResetEvent(false);
            PollingScannerRegisterAccessor polling = new PollingScannerRegisterAccessor(serverProxy);
            PollingScannerRegisterAccessor.PackInfo linkInfo = null;
            // An empty port name or a null display returns null before any request is sent.
            if (string.IsNullOrEmpty(selectedPortName) || ledDisplay == null)
            {
                return null;
            }
            // The callback stores the result and releases the wait below.
            polling.GetFirstAliveScan(selectedPortName, ledDisplay).Then(aliveScan => { linkInfo = aliveScan; locker.Set(); });
            // Waits at most 20000 ms. On timeout linkInfo is still null, so null is returned, the
            // same as for bad arguments.
            locker.WaitOne(20000);
            return linkInfo;
        }

        /// <summary>
        /// 获取发送卡中首个连接的端口
        /// </summary>
        /// <param name="serverProxy">服务端接口</param>
        /// <param name="selectedPortName"></param>
        /// <param name="sendindex"></param>
        /// <returns>端口索引 -1：不存在</returns>
        public int GetSenderLink(ILCTServerBaseProxy serverProxy, string selectedPortName, int sendindex)
        {
            SenderPortLinkStatusAccessor linkStatusAccessor = new SenderPortLinkStatusAccessor(serverProxy);
            // -1 is returned both when no port is linked and when the callback never arrives
            // within the wait.
            int portIndex = -1;
            AutoResetEvent linkLock = new AutoResetEvent(false);
            linkStatusAccessor.GetSenderPortLinkStateByComSenderIndex(selectedPortName, sendindex, (senderPortStatusList) =>
            {
                foreach (SenderPortStatus item in senderPortStatusList)
                {
                    // IndexOf gives the first port whose flag is true, or -1 if none is. For
                    // example, [false, true, true] gives 1. The event is signalled after each
                    // status in the list.
                    portIndex = item.LinkList.IndexOf(true, 0);
                    linkLock.Set();
                }
            });
            // If the callback delivers an empty list, the event is never set. The wait then ends
            // after 1000 ms and -1 is returned.
            linkLock.WaitOne(1000);
            return portIndex;
        }

        /// <summary>
        /// 获取发送卡端口连接情况
        /// </summary>
        /// <param name="serverProxy">服务端接口</param>
        /// <param name="selectedPortName"></param>
        /// <param name="sendindex"></param>
        /// <returns></returns>
        public List<bool> GetSenderLinkList(ILCTServerBaseProxy serverProxy, string selectedPortName, int sendindex)
        {
            try
            {
                SenderPortLinkAccessor accessor = new SenderPortLinkAccessor(serverProxy);
                List<SenderLinkStatus> relist;
                // GetSenderPortLinkBySender returns false when the proxy or table is missing, the
                // sender is not found, or a register read fails.
                if (accessor.GetSenderPortLinkBySender(selectedPortName, sendindex, out relist))
                {
                    if (relist == null || relist.Count < 1) { return null; }
                    // Only the first status is returned, since the lookup builds statuses for the
                    // single requested sender index.
                    if (relist.Count > 0) { return relist[0].LinkList; }
                }
                return null;
            }
            catch (Exception)
            {
                // Any exception is reported as null, which the caller cannot tell apart from a
                // read with no data.
                return null;
            }
        }
    }
}
