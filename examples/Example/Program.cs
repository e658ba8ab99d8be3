// Does what the client does with Elvidor.Util when it starts.
// Arguments: a brand and a driver path, e.g. SAMSUNG /tmp/samsung-driver.exe
using System;
using Elvidor.Util;

namespace Elvidor.Example
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string brand = args[0];
            string driverPath = args[1];
            // The installed stand-ins from stubs/ sit beside this program.
            string installPath = AppDomain.CurrentDomain.BaseDirectory;

            // The client's installer makes the Settings key; the library never creates it.
            CommonUtil.RegOpenCurrentUser().CreateSubKey(@"SOFTWARE\LANBETEC\LanbetecAssistant\Settings").Dispose();

            Console.WriteLine("InitRegistry: " + UpdateHelper.InitRegistry(installPath));
            Console.WriteLine("NeedUpdateClient: " + UpdateHelper.NeedUpdateClient(installPath));
            Console.WriteLine("GetRecentStartupTime: " + UpdateHelper.GetRecentStartupTime().ToString("yyyy-MM-dd HH:mm:ss"));

            Console.WriteLine("UpdateRegeditWhenInstallNewDriver: " + CommonUtil.UpdateRegeditWhenInstallNewDriver(brand, driverPath));
            Console.WriteLine("IsDriverInstalled: " + CommonUtil.IsDriverInstalled(brand));
            Console.WriteLine("GetDriverPathByBrand: " + CommonUtil.GetDriverPathByBrand(brand));
            Console.WriteLine("ConfirmDriverInstalled: " + CommonUtil.ConfirmDriverInstalled(brand));
        }
    }
}
