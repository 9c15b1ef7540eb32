/*
 * Works out which physical displays share no sender card with any other display, and collects the
 * port and sender address lists of one display grouped by com port. GetPhysicalInfoDisjointKeys
 * asks GetAllScreenPortAddrDic for each display's port addresses and reduces them to a distinct
 * set of sender indexes. It then hands that map, keyed by the display's position in the input
 * list, to GetDisjointKeys. GetDisjointKeys keeps a position only when its sender set overlaps no
 * other entry's set. The two address-collecting methods walk LedInfoDic the same way, and differ
 * only in which address query they call on each LED info.
 */
using Nova.LCT.GigabitSystem.Common;
using System.Collections.Generic;
using System.Linq;

namespace LCT.DataManager.CommonDataManager
{
    public class DisplayScreenCommon
    {
        /// <summary>
        /// 获取不相交字典中键的列表
        /// </summary>
        /// <param name="physicalDisplayInfoList"></param>
        /// <returns></returns>
        public List<int> GetPhysicalInfoDisjointKeys(List<PhysicalDisplayInfo> physicalDisplayInfoList)
        {
            // Keys are positions in the input list, not display identifiers. A display whose port
            // address map comes back empty gets no entry at all.
            Dictionary<int, List<byte>> outDictionary = new Dictionary<int, List<byte>>();
            int physicalDisplayInfoIndex = 0;
            foreach (PhysicalDisplayInfo item in physicalDisplayInfoList)
            {
                Dictionary<string, List<ScreenPortAddrInfo>> allScreenPortAddrDic = GetAllScreenPortAddrDic(item);
                if (allScreenPortAddrDic != null && allScreenPortAddrDic.Count > 0)
                {
                    // Flattens the lists of every com port and keeps each sender index once. For
                    // example, port entries with senders 0, 0 and 1 give [0, 1].
                    List<byte> senderList = allScreenPortAddrDic.Values.SelectMany(list => list.Select(n => n.SenderIndex)).Distinct().ToList();
                    outDictionary.Add(physicalDisplayInfoIndex, senderList);
                }
                // The counter advances even when no entry was added, so keys stay equal to list
                // positions. For example, if display 1 is skipped, display 2 is still stored under
                // key 2.
                physicalDisplayInfoIndex++;
            }
            List<int> outList = new List<int>();
            // With no entries there is nothing to compare, so an empty list is returned.
            if (outDictionary.Count > 0)
            {
                outList = GetDisjointKeys(outDictionary);
            }
            return outList;
        }
        /// <summary>
        /// 获取物理屏下所有的发送卡和端口信息
        /// </summary>
        /// <param name="physicalDisplayInfo"></param>
        /// <returns></returns>
        public Dictionary<string, List<ScreenPortAddrInfo>> GetAllScreenPortAddrDic(PhysicalDisplayInfo physicalDisplayInfo)
        {
            Dictionary<string, List<ScreenPortAddrInfo>> outDictionary = new Dictionary<string, List<ScreenPortAddrInfo>>();//返回数据（键为com口）
            // A null display yields an empty map. LedInfoDic itself is read without a null check.
            if (physicalDisplayInfo == null) return outDictionary;
            foreach (string com in physicalDisplayInfo.LedInfoDic.Keys)
            {
                if (physicalDisplayInfo.LedInfoDic[com] != null && physicalDisplayInfo.LedInfoDic[com].Count > 0)
                {
                    for (int ledinfo = 0; ledinfo < physicalDisplayInfo.LedInfoDic[com].Count; ledinfo++)
                    {
                        if (physicalDisplayInfo.LedInfoDic[com][ledinfo] != null)
                        {
                            // Each non-null LED info fills its own list through the out parameter.
                            // Null or empty results are ignored.
                            physicalDisplayInfo.LedInfoDic[com][ledinfo].GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> list);
                            if (list != null && list.Count != 0)
                            {
                                // The first non-empty list for a com port is stored as the value.
                                // Later lists under the same port are appended onto that same list
                                // object.
                                if (outDictionary.ContainsKey(com))//防止重复出现相同com口的键值对
                                {
                                    outDictionary[com].AddRange(list);
                                }
                                else
                                {
                                    outDictionary.Add(com, list);
                                }
                            }
                        }
                    }
                }
            }
            return outDictionary;
        }
        /// <summary>
        /// 获取物理屏下所有的发送卡信息
        /// </summary>
        /// <param name="physicalDisplayInfo"></param>
        /// <returns></returns>
        public Dictionary<string, List<ScreenSenderAddrInfo>> GetAllScreenSenderAddrDic(PhysicalDisplayInfo physicalDisplayInfo)
        {
            Dictionary<string, List<ScreenSenderAddrInfo>> outDictionary = new Dictionary<string, List<ScreenSenderAddrInfo>>();//返回数据（键为com口）
            // A null display yields an empty map. As in the port variant, only empty or null
            // per-port lists and null LED infos are skipped.
            if (physicalDisplayInfo == null) return outDictionary;
            foreach (string com in physicalDisplayInfo.LedInfoDic.Keys)
            {
                if (physicalDisplayInfo.LedInfoDic[com] != null && physicalDisplayInfo.LedInfoDic[com].Count > 0)
                {
                    for (int ledinfo = 0; ledinfo < physicalDisplayInfo.LedInfoDic[com].Count; ledinfo++)
                    {
                        if (physicalDisplayInfo.LedInfoDic[com][ledinfo] != null)
                        {
                            physicalDisplayInfo.LedInfoDic[com][ledinfo].GetScreenSenderAddrInfo(out List<ScreenSenderAddrInfo> list);
                            if (list != null && list.Count != 0)
                            {
                                // Several LED infos on one com port are merged under a single key
                                // instead of raising a duplicate-key error from Add.
                                if (outDictionary.ContainsKey(com))//防止重复出现相同com口的键值对
                                {
                                    outDictionary[com].AddRange(list);
                                }
                                else
                                {
                                    outDictionary.Add(com, list);
                                }
                            }
                        }
                    }
                }
            }
            return outDictionary;
        }
        /// <summary>
        /// 获取不相交字典中键的列表
        /// </summary>
        /// <param name="dictionary"></param>
        /// <returns></returns>
        private List<int> GetDisjointKeys(Dictionary<int, List<byte>> dictionary)
        {
            // Compares every entry with every other entry, so the work grows with the square of
            // the entry count. Example: {0:[0,1], 1:[1], 2:[2]} returns [2], because 0 and 1 share
            // sender 1.
            List<int> outList = new List<int>();
            foreach (KeyValuePair<int, List<byte>> kpv1 in dictionary)
            {
                bool flag = false;
                foreach (KeyValuePair<int, List<byte>> kpv2 in dictionary)
                {
                    // The key comparison stops an entry from matching itself. The inner loop
                    // breaks on the first overlap found.
                    if (kpv1.Key != kpv2.Key && kpv1.Value.Intersect(kpv2.Value).Any())
                    { flag = true; break; }
                }
                if (!flag) { outList.Add(kpv1.Key); }
            }
            return outList;
        }
    }
}
