// Stand-in for the controller SDK's log (Nova.LCT.GigabitSystem.Log): writes each line to standard error.
using System;

namespace Nova.LCT.GigabitSystem.Log
{
    public static class SystemLogCtrl
    {
        public static void Error(string message)
        {
            Console.Error.WriteLine(message);
        }
    }
}
