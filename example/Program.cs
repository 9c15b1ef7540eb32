/*
 * Builds an in-memory LCTServerStandIn with two serial ports and a few linked sender ports,
 * describes LED and physical displays over them, then prints the result of each library call
 * labelled J1 to J10. The position found at J1 is reused at J10 to light a mapping dot and read it
 * back. The last three lines repeat J1, J3 and J5 with an unknown or empty port name.
 */
using LCT.DataManager.CommonDataManager;
using LCT.DataManager.CommonDataManager.Mode;
using LCT.DataManager.TGDataManager;
using LCT.Utils.Models;
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.GigabitSystem.UI;
using Nova.LCT.Message.Client;
using System;
using System.Collections.Generic;
using System.Linq;

// The stand-in server: COM1 holds two 4-port senders (module 0x7301), COM2 three 20-port senders (module 0x7320).
LCTServerStandIn server = new LCTServerStandIn();
// Module 0x7301 gives each sender 4 ports and 0x7320 gives 20; sender indexes start at 0, so COM1
// has senders 0 and 1.
server.AddSerialPort("COM1", 0x7301, 2);
server.AddSerialPort("COM2", 0x7320, 3);
server.LinkPort("COM1", 1, 2, 3);//COM1 sender 1 port 2: three receiving cards
server.LinkPort("COM1", 1, 3, 1);
// Port 18 is past 16, so its link flag is read from the second link register.
server.LinkPort("COM2", 2, 18, 2);//COM2 sender 2 port 18: two receiving cards

// Display A lists an unlinked port (sender 0, port 0) before a linked one (sender 1, port 2),
// which J5 relies on.
LEDDisplayInfo displayA = new LEDDisplayInfo((0, 0), (1, 2));
LEDDisplayInfo displayB = new LEDDisplayInfo((1, 3));
LEDDisplayInfo displayC = new LEDDisplayInfo((2, 18));
PhysicalDisplayInfo physical0 = new PhysicalDisplayInfo();
physical0.LedInfoDic["COM1"] = new List<ILEDDisplayInfo>() { displayA, displayB };
PhysicalDisplayInfo physical1 = new PhysicalDisplayInfo();
physical1.LedInfoDic["COM2"] = new List<ILEDDisplayInfo>() { displayC };
PhysicalDisplayInfo physical2 = new PhysicalDisplayInfo();
// Physical displays 0 and 2 both use COM1 sender 1 through display B.
physical2.LedInfoDic["COM1"] = new List<ILEDDisplayInfo>() { displayB };

string Position(ScanBoardPositionNew p) => $"{p.SelectedPortName}/sender {p.SenderIndex}/port {p.PortIndex}/card {p.ScanBdIndex}";
string Flags(IEnumerable<bool> flags) => flags == null ? "null" : string.Concat(flags.Select(f => f ? '1' : '0'));

HardWareFirstLink firstLink = new HardWareFirstLink();
// COM2's only linked port is sender 2 port 18, so that is the position expected, with card 0.
Console.WriteLine($"J1  first linked card on COM2 (3 senders): {Position(firstLink.GetFirstLinkScanBdPos(server, "COM2", 3))}");
bool found = firstLink.GetFirstLinkScanBdPos(server, "COM1", out ScanBoardPositionNew first);
Console.WriteLine($"J1  first linked card on COM1: {found} {Position(first)}");
Console.WriteLine($"J2  first linked port of COM1 sender 1: {firstLink.GetSenderLink(server, "COM1", 1)}");
// Expected flags 0011: of sender 1's four ports, only 2 and 3 are linked.
Console.WriteLine($"J3  port flags of COM1 sender 1: {Flags(firstLink.GetSenderLinkList(server, "COM1", 1))}");
new SenderPortLinkAccessor(server).GetSenderPortStatusByCom("COM2", out List<SenderLinkStatus> comStatus);
Console.WriteLine($"J4  port flags of every sender on COM2: {string.Join(" ", comStatus.Select(s => $"{s.SenderIndex}:{Flags(s.LinkList)}"))}");
// Card 0 of port (0,0) does not answer, so the poll moves on to sender 1 port 2.
var alive = HardWareFirstLink.GetAliveScan(server, "COM1", displayA);
Console.WriteLine($"J5  first alive card of display A: {alive.Com}/sender {alive.Sender}/port {alive.Port}/card {alive.Scanner}");
ScanBoardPositionNew card = new ScanBoardPositionNew() { SelectedPortName = "COM1", SenderIndex = 1, PortIndex = 2, ScanBdIndex = 2 };
// Card index 2 exists because port 2 has three cards, indexes 0 to 2.
Console.WriteLine($"J6  {Position(card)} answers polling: {HardwarePoll.CheckScannerIsFree(server, card, 2000, 15, 5)}");
SenderLinkStatus copy = new SenderLinkStatus();
// Index 2 is valid because COM2 has three senders and one status is kept per sender.
bool copied = comStatus[2].CopyTo(copy);
Console.WriteLine($"J7  copy of COM2 sender 2: {copied} {copy.Com}/sender {copy.SenderIndex}/{Flags(copy.LinkList)}");
DisplayScreenCommon screens = new DisplayScreenCommon();
Console.WriteLine($"J8  physical displays sharing no sender: [{string.Join(",", screens.GetPhysicalInfoDisjointKeys(new List<PhysicalDisplayInfo>() { physical0, physical1, physical2 }))}]");
foreach (var com in screens.GetAllScreenPortAddrDic(physical0))
{
    Console.WriteLine($"J9  physical display 0 on {com.Key}: ports {string.Join(" ", com.Value.Select(a => $"{a.SenderIndex}-{a.PortIndex}"))}");
}
foreach (var com in screens.GetAllScreenSenderAddrDic(physical0))
{
    Console.WriteLine($"J9  physical display 0 on {com.Key}: senders {string.Join(" ", com.Value.Select(a => a.SenderIndex))}");
}
// Writes the dot index and a mode byte to the J1 card; open and red gives 0x81, so J10 prints
// 05-81.
new DataMappingDotSrceen(server, first).SendMappingDataToScan(5, true, MappingDotSrceen.Red);
byte[] dot = null;
System.Threading.AutoResetEvent read = new System.Threading.AutoResetEvent(false);
server.ReadScannerData("COM1", 1, 2, 0, AddressMappingScanner.Scanner_MappingDotScreenAddr, 2, data => { dot = data; read.Set(); });
// The server answers on its own thread, so the read waits on the event.
read.WaitOne(1000);
Console.WriteLine($"J10 mapping dot 5 lit red on {Position(first)}: {BitConverter.ToString(dot)}");

Console.WriteLine($"J1  unknown serial port COM9: {firstLink.GetFirstLinkScanBdPos(server, "COM9", out _)}");
Console.WriteLine($"J3  port flags on unknown serial port COM9: {Flags(firstLink.GetSenderLinkList(server, "COM9", 0))}");
// An empty port name gives null, so the fallback prints null.
Console.WriteLine($"J5  alive card with an empty port name: {HardWareFirstLink.GetAliveScan(server, "", displayA)?.Com ?? "null"}");
