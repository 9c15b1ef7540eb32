// Stand-in for the controller SDK's receiving-card polling (Nova.LCT.GigabitSystem.PollingScannerRegister): only the
// members this library calls. A poll reads a receiving card's register through the server proxy.
using Nova.LCT.GigabitSystem.Common;
using Nova.LCT.Message.Client;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Nova.LCT.GigabitSystem.PollingScannerRegister
{
    public enum CheckResult
    {
        Success,
        NoAnswer
    }

    /// <summary>The result of work that runs off the caller's thread.</summary>
    public class Promise<T>
    {
        private readonly Task<T> _work;

        public Promise(Func<T> work)
        {
            _work = Task.Factory.StartNew(work, TaskCreationOptions.LongRunning);
        }

        public Promise<T> Then(Action<T> onResolved)
        {
            _work.ContinueWith(t => onResolved(t.Result), TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }

        public Promise<T> Catch(Action<Exception> onRejected)
        {
            _work.ContinueWith(t => onRejected(t.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
            return this;
        }
    }

    public class PollingScannerRegisterAccessor
    {
        private const uint PollAddress = 0;
        private const int PollTimeout = 1000;
        private readonly ILCTServerBaseProxy _serverProxy;

        public class PackInfo
        {
            public string Com { get; set; }
            public byte Sender { get; set; }
            public byte Port { get; set; }
            public ushort Scanner { get; set; }
        }

        public PollingScannerRegisterAccessor(ILCTServerBaseProxy serverProxy)
        {
            _serverProxy = serverProxy;
        }

        /// <summary>Polls a receiving card count times, interval ms apart: Success when every poll is answered.</summary>
        public Promise<CheckResult> ExcuteCheck(ILCTServerBaseProxy serverProxy, PackInfo packInfo, int interval, int count)
        {
            return new Promise<CheckResult>(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    if (i > 0) { Thread.Sleep(interval); }
                    if (!Poll(serverProxy, packInfo)) { return CheckResult.NoAnswer; }
                }
                return CheckResult.Success;
            });
        }

        /// <summary>Polls receiving card 0 of each (sender, port) of the display in order: the first that answers, or null.</summary>
        public Promise<PackInfo> GetFirstAliveScan(string com, ILEDDisplayInfo ledDisplay)
        {
            return new Promise<PackInfo>(() =>
            {
                ledDisplay.GetScreenPortAddrInfo(out List<ScreenPortAddrInfo> ports);
                foreach (ScreenPortAddrInfo port in ports)
                {
                    PackInfo packInfo = new PackInfo() { Com = com, Sender = port.SenderIndex, Port = port.PortIndex, Scanner = 0 };
                    if (Poll(_serverProxy, packInfo)) { return packInfo; }
                }
                return null;
            });
        }

        private static bool Poll(ILCTServerBaseProxy serverProxy, PackInfo packInfo)
        {
            AutoResetEvent answered = new AutoResetEvent(false);
            byte[] reply = null;
            serverProxy.ReadScannerData(packInfo.Com, packInfo.Sender, packInfo.Port, packInfo.Scanner, PollAddress, 1, data => { reply = data; answered.Set(); });
            return answered.WaitOne(PollTimeout) && reply != null;
        }
    }
}
