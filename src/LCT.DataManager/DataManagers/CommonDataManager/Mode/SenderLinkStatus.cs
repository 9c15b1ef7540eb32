/*
 * Holds one sender card's link state: its com port, sender index and one flag per output port.
 */
using System.Collections.Generic;

namespace LCT.DataManager.CommonDataManager.Mode
{
    public class SenderLinkStatus
    {
        public string Com { get; set; }//端口口
        public int SenderIndex { get; set; }//发送卡索引
        public List<bool> LinkList { get; set; } = new List<bool>();//每个端口的连接状态

        /// <summary>
        /// Returns false for any object that is not a SenderLinkStatus. The flags are appended to
        /// the target's existing list rather than replacing it, and a null source list copies no
        /// flags.
        /// </summary>
        public bool CopyTo(object obj)
        {

            if (!(obj is SenderLinkStatus)) { return false; }
            SenderLinkStatus sender = obj as SenderLinkStatus;
            sender.Com = this.Com;
            sender.SenderIndex = this.SenderIndex;
            if (sender.LinkList == null) { sender.LinkList = new List<bool>(); }
            for (int i = 0; i < this.LinkList?.Count; i++)
            {
                sender.LinkList.Add(this.LinkList[i]);
            }
            return true;
        }

    }
}
