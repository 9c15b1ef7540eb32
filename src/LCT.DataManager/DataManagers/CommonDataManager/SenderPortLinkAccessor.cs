/*
 * Reads the link state of every output port of sender cards from sender registers. Both Get
 * methods pick senders for a com port from EquipmentTable and build a status per sender, with
 * all-false flags sized by that sender's port count. They then call ReadSenderPortStatus, which
 * reads a 512-byte block for ports 0–15 plus a second register range for senders with more than 16
 * ports. It decodes four ports per byte and overwrites each status's flags in place.
 */
using LCT.DataManager.CommonDataManager.Mode;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LCT.DataManager.CommonDataManager
{
    public class SenderPortLinkAccessor
    {
        private readonly ILCTServerBaseProxy _serverProxy;
        private readonly uint SenderLinkAddress = 0x02000000;//发送卡连接状态寄存器起始地址(旧版需要)
        private readonly int LinkStateLength = 512;//读取发送卡连接状态寄存器的长度(旧版需要)
        private readonly uint SenderLinkAddress16 = 0x02010000;//发送卡连接状态寄存器起始地址(16端口起)
        /// <summary>
        /// The four group indexes are byte offsets inside the 512-byte block. They are decoded in
        /// order to give ports 0–3, 4–7, 8–11 and 12–15.
        /// </summary>
        private readonly int FirstGroupLinkIndex = 31;//第一组连接状态索引
        private readonly int SecondGroupLinkIndex = 159;//第二组连接状态索引
        private readonly int ThirdGroupLinkIndex = 294;//第三组连接状态索引
        private readonly int FourthGroupLinkIndex = 295;//第四组连接状态索引
        public SenderPortLinkAccessor(ILCTServerBaseProxy proxy)
        {
            _serverProxy = proxy;
        }

        /// <summary>
        /// 根据端口根据发送卡获取发送卡端口连接状态列表
        /// </summary>
        /// <param name="com"></param>
        /// <returns></returns>
        public bool GetSenderPortLinkBySender(string com, int senderindex, out List<SenderLinkStatus> relist)
        {
            // The list is created first, so the out value is a usable empty list on every early
            // return.
            relist = new List<SenderLinkStatus>();
            if (_serverProxy == null || _serverProxy.EquipmentTable == null || _serverProxy.EquipmentTable.Count < 1) { return false; }
            foreach (var proxybase in _serverProxy.EquipmentTable)
            {
                if (proxybase.Key != com) { continue; }
                // sendindex counts positions in EquipmentInfoList, and only the entry at the
                // requested position builds a status. Asking for sender 2 skips entries 0 and 1.
                int sendindex = 0;
                if (proxybase.Value.EquipmentInfoList == null || proxybase.Value.EquipmentInfoList.Count < 1) { continue; }
                foreach (var item in proxybase.Value.EquipmentInfoList)
                {
                    if (sendindex != senderindex) { sendindex++; continue; }
                    var item1 = MakeSenderPortLinkList(proxybase.Value, sendindex, proxybase.Key);
                    if (item1 != null && item1.Count > 0)
                    { relist.AddRange(item1); }

                    sendindex++;
                }
            }
            // If the com port is absent or the index is beyond the list, relist is empty and
            // ReadSenderPortStatus returns false.
            return ReadSenderPortStatus(relist);
        }

        /// <summary>
        /// 根据串口号获取发送卡端口连接状态列表
        /// </summary>
        /// <param name="com"></param>
        /// <returns></returns>
        public bool GetSenderPortStatusByCom(string com, out List<SenderLinkStatus> relist)
        {
            relist = new List<SenderLinkStatus>();
            if (_serverProxy == null || _serverProxy.EquipmentTable == null || _serverProxy.EquipmentTable.Count < 1) { return false; }
            foreach (var proxybase in _serverProxy.EquipmentTable)
            {
                if (proxybase.Key != com) { continue; }
                if (proxybase.Value.EquipmentInfoList == null || proxybase.Value.EquipmentInfoList.Count < 1) { continue; }
                int sendindex = 0;
                foreach (var item in proxybase.Value.EquipmentInfoList)
                {
                    // Unlike the by-sender variant, a status is built for every sender listed
                    // under the com port.
                    var item1 = MakeSenderPortLinkList(proxybase.Value, sendindex, proxybase.Key);
                    if (item1 != null && item1.Count > 0)
                    { relist.AddRange(item1); }

                    sendindex++;
                }
            }
            return ReadSenderPortStatus(relist);
        }

        /// <summary>
        /// 根据发送卡模组类型，创建发送卡端口对象
        /// </summary>
        /// <param name="einfo"></param>
        /// <param name="sendindex"></param>
        /// <returns></returns>
        private List<SenderLinkStatus> MakeSenderPortLinkList(EquipmentInfo einfo, int sendindex, string com)
        {
            List<SenderLinkStatus> relist = new List<SenderLinkStatus>();
            int portCount = GetSenderPortCount(einfo);
            List<bool> ports = new List<bool>();
            // All flags start false, so ports that the register data does not cover read as
            // unlinked.
            for (int portIndex = 0; portIndex < portCount; portIndex++)
            {
                ports.Add(false);
            }
            relist.Add(new SenderLinkStatus() { Com = com, SenderIndex = sendindex, LinkList = ports });
            return relist;
        }

        private int GetSenderPortCount(EquipmentInfo einfo)
        {
            // ModuleID 0x7302 is fixed at two ports. Every other ID is resolved through
            // CustomTransform.GetPortNumber.
            if (einfo.ModuleID == 0x7302) { return 2; }
            else { return CustomTransform.GetPortNumber(einfo.ModuleID); }
        }
        /// <summary>
        /// 读取端口状态
        /// </summary>
        /// <param name="readSendList"></param>
        /// <returns></returns>
        private bool ReadSenderPortStatus(List<SenderLinkStatus> readSendList)
        {
            // Only the first status's flag list is checked for emptiness before reading.
            if (readSendList == null || readSendList.Count < 1 || readSendList[0].LinkList == null || readSendList[0].LinkList.Count < 1) { return false; }
            foreach (var SenderPortStatus in readSendList)
            {
                ScanBoardPositionNew scanBoardPosition = new ScanBoardPositionNew()
                {
                    SelectedPortName = SenderPortStatus.Com,
                    SenderIndex = SenderPortStatus.SenderIndex,
                    PortIndex = 0,
                    ScanBdIndex = 0
                };
                // The read targets the sender itself, so port and scanner indexes are 0. A null
                // response aborts with false, and senders processed earlier keep their updated
                // flags.
                byte[] backdata = MarsDataSend.ReceiveCommandBySender(_serverProxy, scanBoardPosition, SenderLinkAddress, "", LinkStateLength, SendTimeOut.SENDER_SIMPLYCOMMAND_TIMEOUT, SendTimeOutMulyiple.TIMEOUT_MULTIPLE_TEN);
                if (backdata == null) { return false; }
                List<bool> readrelist = ParseSenderLinkState(backdata);
                if (SenderPortStatus.LinkList.Count > 16)
                {
                    // Senders with more than 16 ports read (count − 16) / 4 + 1 extra bytes, each
                    // holding four flags. With 24 ports that is 8/4+1 = 3 bytes, giving 12 flags
                    // for 8 remaining ports. The surplus is dropped by the bounds check below.
                    byte[] backdata1 = MarsDataSend.ReceiveCommandBySender(_serverProxy, scanBoardPosition, SenderLinkAddress16, "", (SenderPortStatus.LinkList.Count - 16) / 4 + 1);
                    if (backdata1 == null) { return false; }
                    for (int i = 0; i < backdata1.Length; i++)
                    { readrelist.AddRange(ParseOneGroupLinkState(backdata1[i])); }
                }
                // Flags are copied only up to the status's own port count. If fewer were decoded,
                // for example when the response was not 512 bytes, the remaining ports stay false.
                for (int i = 0; readrelist != null && i < readrelist.Count; i++)
                {
                    if (SenderPortStatus.LinkList.Count > i)
                    { SenderPortStatus.LinkList[i] = readrelist[i]; }
                }
            }
            return true;
        }
        //解析获取的连接状态
        private List<bool> ParseSenderLinkState(byte[] redata)
        {
            List<bool> relist = new List<bool>();
            // Only a response of exactly 512 bytes is decoded. Any other length yields an empty
            // list.
            if (redata != null && redata.Length == LinkStateLength)
            {
                relist.AddRange(ParseOneGroupLinkState(redata[FirstGroupLinkIndex]));
                relist.AddRange(ParseOneGroupLinkState(redata[SecondGroupLinkIndex]));
                relist.AddRange(ParseOneGroupLinkState(redata[ThirdGroupLinkIndex]));
                relist.AddRange(ParseOneGroupLinkState(redata[FourthGroupLinkIndex]));
            }
            return relist;
        }

        //解析一组地址的连接状态
        private List<bool> ParseOneGroupLinkState(byte onelink)
        {
            List<bool> relist = new List<bool>();
            // Only the low four bits are used, and bit i becomes port i of the group. Example:
            // 0x0A gives false, true, false, true.
            int linkFlags = onelink & 0xf;
            for (int i = 0; i < 4; i++)
            {
                if (((linkFlags >> i) & 1) == 1)
                {
                    relist.Add(true);
                }
                else { relist.Add(false); }
            }
            return relist;
        }
    }
}
