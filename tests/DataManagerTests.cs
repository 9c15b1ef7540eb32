/*
 * xUnit tests that drive the library against a fresh in-memory LCTServerStandIn, so no test sees
 * another's links or written registers. HardwareTests covers finding linked cards and ports,
 * polling and mapping-dot writes; the other two classes cover copying link status and grouping
 * display addresses by serial port. Each expectation follows from the links and module types the
 * test sets up.
 */
using LCT.DataManager.CommonDataManager;
using LCT.DataManager.CommonDataManager.Mode;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.Message.Client;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace LCT.DataManager.Tests
{
    public class HardwareTests
    {
        // COM1: two 4-port senders, sender 1 linked on ports 2 (three cards) and 3 (one card); COM2: one 20-port sender linked on port 18.
        private static LCTServerStandIn Server()
        {
            // Module 0x7301 gives 4 ports per sender and 0x7320 gives 20, so COM2's port 18
            // exercises the second link register.
            LCTServerStandIn server = new LCTServerStandIn();
            server.AddSerialPort("COM1", 0x7301, 2);
            server.LinkPort("COM1", 1, 2, 3);
            server.LinkPort("COM1", 1, 3, 1);
            server.AddSerialPort("COM2", 0x7320, 1);
            server.LinkPort("COM2", 0, 18, 1);
            return server;
        }

        /// <summary>
        /// Compares all four fields as one tuple, with the card index always expected to be 0.
        /// </summary>
        private static void AssertPosition(ScanBoardPositionNew pos, string com, int sender, int port)
        {
            Assert.Equal((com, sender, port, 0), (pos.SelectedPortName, pos.SenderIndex, pos.PortIndex, pos.ScanBdIndex));
        }

        [Fact]
        public void J1_FindsFirstLinkedCardOnSerialPort()
        {
            LCTServerStandIn server = Server();
            HardWareFirstLink firstLink = new HardWareFirstLink();
            // Sender 0 has no linked port, so the first hit is sender 1 port 2.
            AssertPosition(firstLink.GetFirstLinkScanBdPos(server, "COM1", 2), "COM1", 1, 2);
            Assert.True(firstLink.GetFirstLinkScanBdPos(server, "COM1", out ScanBoardPositionNew pos));
            AssertPosition(pos, "COM1", 1, 2);
        }

        [Fact]
        public void J1_NoLinkedPortOrUnknownSerialPort_FindsNothing()
        {
            LCTServerStandIn server = Server();
            // COM3 has senders but no links, unlike COM9, which is not in the equipment table at
            // all.
            server.AddSerialPort("COM3", 0x7301, 2);
            HardWareFirstLink firstLink = new HardWareFirstLink();
            // With nothing found, the position is expected to be empty: null port name and zero
            // indexes.
            AssertPosition(firstLink.GetFirstLinkScanBdPos(server, "COM3", 2), null, 0, 0);
            Assert.False(firstLink.GetFirstLinkScanBdPos(server, "COM3", out _));
            Assert.False(firstLink.GetFirstLinkScanBdPos(server, "COM9", out _));
        }

        [Fact]
        public void J2_FirstLinkedPortOfSender()
        {
            // Ports 2 and 3 are linked; the lower one is expected.
            Assert.Equal(2, new HardWareFirstLink().GetSenderLink(Server(), "COM1", 1));
        }

        [Fact]
        public void J2_SenderWithNoLinkedPort_GivesMinusOne()
        {
            // -1 marks a sender with no linked port.
            Assert.Equal(-1, new HardWareFirstLink().GetSenderLink(Server(), "COM1", 0));
        }

        [Fact]
        public void J3_PortFlagsOfSender()
        {
            // Four flags, one per port of module 0x7301.
            Assert.Equal(new List<bool>() { false, false, true, true }, new HardWareFirstLink().GetSenderLinkList(Server(), "COM1", 1));
        }

        [Fact]
        public void J3_EachLinkGroup_AndPortPast16FromSecondRegister()
        {
            LCTServerStandIn server = Server();
            // Ports 5, 9 and 12 fall in the second, third and fourth group of four in the first
            // register, and port 18 lives in the second register, so every lookup path is hit.
            server.LinkPort("COM2", 0, 5, 1);
            server.LinkPort("COM2", 0, 9, 1);
            server.LinkPort("COM2", 0, 12, 1);
            List<bool> flags = new HardWareFirstLink().GetSenderLinkList(server, "COM2", 0);
            // 20 flags because module 0x7320 has 20 ports.
            Assert.Equal(20, flags.Count);
            Assert.Equal(new[] { 5, 9, 12, 18 }, Enumerable.Range(0, 20).Where(i => flags[i]));
        }

        [Fact]
        public void J4_PortFlagsOfEverySenderOnSerialPort()
        {
            // One entry per sender, in index order, including sender 0 with no links.
            Assert.True(new SenderPortLinkAccessor(Server()).GetSenderPortStatusByCom("COM1", out List<SenderLinkStatus> relist));
            Assert.Equal(new[] { 0, 1 }, relist.Select(s => s.SenderIndex));
            Assert.Equal(new List<bool>() { false, false, false, false }, relist[0].LinkList);
            Assert.Equal(new List<bool>() { false, false, true, true }, relist[1].LinkList);
        }

        [Fact]
        public void J3J4_UnknownSerialPort_GivesNothing()
        {
            LCTServerStandIn server = Server();
            // An unknown port gives null rather than an empty list.
            Assert.Null(new HardWareFirstLink().GetSenderLinkList(server, "COM9", 0));
            Assert.False(new SenderPortLinkAccessor(server).GetSenderPortStatusByCom("COM9", out _));
        }

        [Fact]
        public void J5_FirstAliveCardOfDisplay()
        {
            // Port (0,0) is not linked, so its card 0 does not answer and the next pair, sender 1
            // port 2, is returned.
            var alive = HardWareFirstLink.GetAliveScan(Server(), "COM1", new LEDDisplayInfo((0, 0), (1, 2)));
            Assert.Equal(("COM1", (byte)1, (byte)2, (ushort)0), (alive.Com, alive.Sender, alive.Port, alive.Scanner));
        }

        [Fact]
        public void J5_EmptyPortNameOrNoDisplay_GivesNull()
        {
            LCTServerStandIn server = Server();
            server.LinkPort("", 1, 2, 1);//a card answers even under the empty name: only the check gives null
            Assert.Null(HardWareFirstLink.GetAliveScan(server, "", new LEDDisplayInfo((1, 2))));
            // A null display also gives null instead of throwing.
            Assert.Null(HardWareFirstLink.GetAliveScan(server, "COM1", null));
        }

        [Fact]
        public void J6_CardAnswersPolling()
        {
            ScanBoardPositionNew card = new ScanBoardPositionNew() { SelectedPortName = "COM1", SenderIndex = 1, PortIndex = 2, ScanBdIndex = 2 };
            // Port 2 has three cards, so index 2 is the last one that answers.
            Assert.True(HardwarePoll.CheckScannerIsFree(Server(), card, 2000, 1, 3));
        }

        [Fact]
        public void J6_NoCardAtThatIndex_GivesFalse()
        {
            ScanBoardPositionNew card = new ScanBoardPositionNew() { SelectedPortName = "COM1", SenderIndex = 1, PortIndex = 2, ScanBdIndex = 3 };
            // Index 3 equals the card count, so the server does not answer.
            Assert.False(HardwarePoll.CheckScannerIsFree(Server(), card, 2000, 1, 3));
        }

        [Fact]
        public void J10_MappingDotBytesForOpenCloseAndEachColour()
        {
            LCTServerStandIn server = Server();
            ScanBoardPositionNew card = new ScanBoardPositionNew() { SelectedPortName = "COM1", SenderIndex = 1, PortIndex = 3, ScanBdIndex = 0 };
            DataMappingDotSrceen mapping = new DataMappingDotSrceen(server, card);
            // Expected mode bytes: 0x80 when open, 0xC0 when closed, plus colour bits red 1, green
            // 2, blue 4, white 7; e.g. open white is 0x80|7 = 0x87.
            var cases = new (bool isOpen, MappingDotSrceen colour, byte expected)[]
            {
                (true, MappingDotSrceen.White, 0x87), (true, MappingDotSrceen.Red, 0x81), (true, MappingDotSrceen.Green, 0x82),
                (true, MappingDotSrceen.Blue, 0x84), (false, MappingDotSrceen.White, 0xC7)
            };
            foreach (var (isOpen, colour, expected) in cases)
            {
                // Each case overwrites the same two bytes on one card, so each case reads back
                // before the next write.
                mapping.SendMappingDataToScan(9, isOpen, colour);
                byte[] written = null;
                AutoResetEvent read = new AutoResetEvent(false);
                server.ReadScannerData("COM1", 1, 3, 0, AddressMappingScanner.Scanner_MappingDotScreenAddr, 2, data => { written = data; read.Set(); });
                // Asserting the wait makes a lost answer fail here instead of leaving written
                // null.
                Assert.True(read.WaitOne(1000));
                // The first byte is the dot index, 9.
                Assert.Equal(new byte[] { 9, expected }, written);
            }
        }
    }

    public class SenderLinkStatusTests
    {
        [Fact]
        public void J7_CopiesLinkStatus()
        {
            SenderLinkStatus source = new SenderLinkStatus() { Com = "COM1", SenderIndex = 1, LinkList = new List<bool>() { false, true } };
            SenderLinkStatus copy = new SenderLinkStatus();
            Assert.True(source.CopyTo(copy));
            Assert.Equal(("COM1", 1), (copy.Com, copy.SenderIndex));
            // Compared by content, so the lists only need equal elements in the same order.
            Assert.Equal(source.LinkList, copy.LinkList);
        }

        [Fact]
        public void J7_CopyIntoOtherType_GivesFalse()
        {
            // A target that is not a SenderLinkStatus gives false.
            Assert.False(new SenderLinkStatus().CopyTo(new List<bool>()));
        }
    }

    public class DisplayScreenCommonTests
    {
        private static PhysicalDisplayInfo Physical(string com, params ILEDDisplayInfo[] displays)
        {
            PhysicalDisplayInfo physical = new PhysicalDisplayInfo();
            physical.LedInfoDic[com] = new List<ILEDDisplayInfo>(displays);
            return physical;
        }

        [Fact]
        public void J8_PhysicalDisplaysSharingNoSender()
        {
            // Physical 0 uses sender 0; physical 1 uses senders 1 and 2 on COM1; physical 2 uses
            // sender 2 on COM2.
            List<PhysicalDisplayInfo> physicals = new List<PhysicalDisplayInfo>()
            {
                Physical("COM1", new LEDDisplayInfo((0, 0))),
                Physical("COM1", new LEDDisplayInfo((1, 0), (2, 1))),
                Physical("COM2", new LEDDisplayInfo((2, 0)))
            };
            // Only index 0 is expected, so physicals 1 and 2 count as sharing sender 2 even though
            // their port names differ.
            Assert.Equal(new List<int>() { 0 }, new DisplayScreenCommon().GetPhysicalInfoDisjointKeys(physicals));
        }

        [Fact]
        public void J9_TwoDisplaysOnOneSerialPort_AreMerged()
        {
            PhysicalDisplayInfo physical = Physical("COM1", new LEDDisplayInfo((0, 0), (1, 2)), new LEDDisplayInfo((1, 3)));
            DisplayScreenCommon screens = new DisplayScreenCommon();
            var ports = screens.GetAllScreenPortAddrDic(physical);
            Assert.Equal(new[] { "COM1" }, ports.Keys);
            // Order follows the displays, then each display's ports.
            Assert.Equal(new[] { (0, 0), (1, 2), (1, 3) }, ports["COM1"].Select(a => ((int)a.SenderIndex, (int)a.PortIndex)));
            var senders = screens.GetAllScreenSenderAddrDic(physical);
            Assert.Equal(new[] { "COM1" }, senders.Keys);
            // Sender 1 appears twice, once per display: senders are not merged across displays.
            Assert.Equal(new byte[] { 0, 1, 1 }, senders["COM1"].Select(a => a.SenderIndex));
        }

        [Fact]
        public void J9_NullPhysicalDisplay_GivesEmptyDictionaries()
        {
            DisplayScreenCommon screens = new DisplayScreenCommon();
            // A null physical display gives empty dictionaries, not null.
            Assert.Empty(screens.GetAllScreenPortAddrDic(null));
            Assert.Empty(screens.GetAllScreenSenderAddrDic(null));
        }
    }
}
