using LCT.DataManager.CommonDataManager;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.HWConfigAccessor;
using Nova.LCT.Message.Client;
using System;
using System.Collections.Generic;
using System.Linq;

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
        public LCT.Utils.Models.ScanBoardPositionNew GetFirstLinkScanBdPos(ILCTServerBaseProxy serverProxy, string selectedPortName, int senderCount)
        {
            LCT.Utils.Models.ScanBoardPositionNew scanBoardPosition = new Utils.Models.ScanBoardPositionNew();

            for (int senderIndex = 0; senderIndex < senderCount; senderIndex++)
            {
                int PortIndex = GetSenderLink(serverProxy, selectedPortName, senderIndex);
                if (PortIndex != -1)
                {
                    scanBoardPosition.SelectedPortName = selectedPortName;
                    scanBoardPosition.SenderIndex = senderIndex;
                    scanBoardPosition.PortIndex = PortIndex; scanBoardPosition.ScanBdIndex = 0;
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
        public bool GetFirstLinkScanBdPos(ILCTServerBaseProxy serverProxy, string selectedPortName, out LCT.Utils.Models.ScanBoardPositionNew scanBoardPositionNew)
        {
            scanBoardPositionNew = new Utils.Models.ScanBoardPositionNew();
            if (serverProxy == null || serverProxy.EquipmentTable == null || !serverProxy.EquipmentTable.ContainsKey(selectedPortName))
            { return false; }
            int senderCount = serverProxy.EquipmentTable[selectedPortName].EquipTypeCount;
            for (int senderIndex = 0; senderIndex < senderCount; senderIndex++)
            {
                int PortIndex = GetSenderLink(serverProxy, selectedPortName, senderIndex);
                if (PortIndex != -1)
                {
                    scanBoardPositionNew.SelectedPortName = selectedPortName;
                    scanBoardPositionNew.SenderIndex = senderIndex;
                    scanBoardPositionNew.PortIndex = PortIndex; scanBoardPositionNew.ScanBdIndex = 0;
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
        public static Nova.LCT.GigabitSystem.PollingScannerRegister.PollingScannerRegisterAccessor.PackInfo GetAliveScan(ILCTServerBaseProxy serverProxy, string selectedPortName, ILEDDisplayInfo ledDisplay)
        {
            System.Threading.AutoResetEvent locker = new System.Threading.AutoResetEvent(false);
            Nova.LCT.GigabitSystem.PollingScannerRegister.PollingScannerRegisterAccessor polling = new Nova.LCT.GigabitSystem.PollingScannerRegister.PollingScannerRegisterAccessor(serverProxy);
            Nova.LCT.GigabitSystem.PollingScannerRegister.PollingScannerRegisterAccessor.PackInfo linkInfo = null;
            if (string.IsNullOrEmpty(selectedPortName) || ledDisplay == null)
            {
                return null;
            }
            polling.GetFirstAliveScan(selectedPortName, ledDisplay).Then(ren => { linkInfo = ren; locker.Set(); });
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
            SenderPortLinkStatusAccessor serialReaderAccessors = new Nova.LCT.GigabitSystem.HWConfigAccessor.SenderPortLinkStatusAccessor(serverProxy);
            int portIndex = -1;
            System.Threading.AutoResetEvent LinkLock = new System.Threading.AutoResetEvent(false);
            serialReaderAccessors.GetSenderPortLinkStateByComSenderIndex(selectedPortName, sendindex, (senderPortStatusList) =>
            {
                foreach (SenderPortStatus item in senderPortStatusList)
                {
                    portIndex = item.LinkList.IndexOf(true, 0);
                    LinkLock.Set();
                }
            });
            LinkLock.WaitOne(1000);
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
                SenderPortLinkAccessor men = new SenderPortLinkAccessor(serverProxy);
                List<LCT.DataManager.CommonDataManager.Mode.SenderLinkStatus> relist;
                if (men.GetSenderPortLinkBySender(selectedPortName, sendindex, out relist))
                {
                    if (relist == null || relist.Count < 1) { return null; }
                    if (relist.Count > 0) { return relist[0].LinkList; }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
