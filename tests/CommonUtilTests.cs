/*
 * Exercises CommonUtil against the live registry and process environment. Each test creates the
 * keys or values it needs through TestRegistry, calls the library, and removes what it made in a
 * finally block, so a failing assertion does not leave its keys behind. The tests cover OS facts,
 * generic key helpers, per-brand driver records, the two uninstall lists, the Windows Update start
 * mode, the computer icon, URL encoding and duplicate-name filtering. The assembly-wide attribute
 * below also covers the other test classes, which change APPDATA.
 */
using System;
using Elvidor.Util;
using Microsoft.Win32;
using Xunit;
using static Elvidor.Util.Tests.TestRegistry;

// The tests share one registry and one process environment, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Elvidor.Util.Tests
{
    public class CommonUtilTests
    {
        private const RegistryHive LM = RegistryHive.LocalMachine;
        private const RegistryHive CU = RegistryHive.CurrentUser;
        /// <summary>
        /// Key names the library is expected to look up; these tests only create and delete them.
        /// </summary>
        private const string SamsungKey = "{D0795B21-0CDA-4a92-AB9E-6E92D8111E44}";
        private const string ZteKey = "{28FEE3FB-72DF-4EB2-9F1C-EB9E1906C09E}_is1";
        private const string ComputerClsid = @"CLSID\{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7}";

        [Fact]
        public void OsFactsComeFromTheOsVersionAndTheCurrentVersionKey()
        {
            const string os = @"Software\Microsoft\Windows NT\CurrentVersion";
            // The answer is the string "64" or "32" and follows the bitness of the OS, not of the
            // test process.
            Assert.Equal(Environment.Is64BitOperatingSystem ? "64" : "32", CommonUtil.Distinguish64or32System());
            Version v = Environment.OSVersion.Version;
            // ProductName is set to a known string so GetOsName can be checked exactly;
            // InstallationType is set alongside it, and the finally block deletes all three values
            // this test may write.
            Set(LM, os, "ProductName", "Test Windows", RegistryValueKind.String);
            Set(LM, os, "InstallationType", "client", RegistryValueKind.String);
            try
            {
                // The expected results come from the same OSVersion numbers: only 6.1 counts as
                // Win7, while 6.1 and anything above it, such as 6.2 or 10.0, counts for
                // IsUpAndWin7System.
                Assert.Equal(v.Major == 6 && v.Minor == 1, CommonUtil.IsWin7System());
                Assert.Equal(v.Major > 6 || (v.Major == 6 && v.Minor >= 1), CommonUtil.IsUpAndWin7System());
                Assert.Equal("Test Windows", CommonUtil.GetOsName());
                // With no CSDVersion value the result is the literal "unknow"; once the value is
                // set, GetOsVersion returns it unchanged.
                Assert.Equal("unknow", CommonUtil.GetOsVersion());
                Set(LM, os, "CSDVersion", "Service Pack 1", RegistryValueKind.String);
                Assert.Equal("Service Pack 1", CommonUtil.GetOsVersion());
            }
            finally
            {
                DeleteValue(LM, os, "ProductName");
                DeleteValue(LM, os, "InstallationType");
                DeleteValue(LM, os, "CSDVersion");
            }
        }

        [Fact]
        public void RegistryHelpersOpenSetFindAndDeleteKeys()
        {
            // Only checks that the hive openers return keys that can be disposed without throwing.
            CommonUtil.RegOpenLocalMachine().Dispose();
            CommonUtil.RegOpenClassesRoot().Dispose();
            Create(CU, @"Software\ElvidorUtilTests\Doomed\Child\Grandchild");
            Create(CU, @"Software\ElvidorUtilTests\Sibling");
            try
            {
                // A null parent yields null rather than an exception, and so does a missing child
                // below.
                Assert.Null(CommonUtil.RegOpenSubKey(null, "Software"));
                RegistryKey test = CommonUtil.RegOpenSubKey(CommonUtil.RegOpenCurrentUser(), @"Software\ElvidorUtilTests");
                Assert.Null(CommonUtil.RegOpenSubKey(test, "Missing"));
                CommonUtil.RegSetValue(test, "Name", "value");
                // Writing through a null key is expected to return quietly without throwing.
                CommonUtil.RegSetValue(null, "Name", "value");
                Assert.Equal("value", test.GetValue("Name"));

                // The upper-case name still matches the key created as Doomed, so TestHasSubRegKey
                // ignores case.
                Assert.True(CommonUtil.TestHasSubRegKey(test, "DOOMED"));
                Assert.False(CommonUtil.TestHasSubRegKey(test, "Missing"));
                // Doomed has two levels of children. The recursive delete returns true and leaves
                // Sibling in place, then returns false when asked again for the now missing key.
                Assert.True(CommonUtil.RecurseDeleteRegKey(test, "Doomed"));
                Assert.False(CommonUtil.TestHasSubRegKey(test, "Doomed"));
                Assert.True(CommonUtil.TestHasSubRegKey(test, "Sibling"));
                Assert.False(CommonUtil.RecurseDeleteRegKey(test, "Doomed"));
                test.Dispose();
            }
            finally
            {
                Delete(CU, @"Software\ElvidorUtilTests");
            }
        }

        [Fact]
        public void DriverRecordsAreKeptPerBrand()
        {
            try
            {
                // A brand with no record reads as not installed and has a null path.
                Assert.False(CommonUtil.IsDriverInstalled("ElvidorTestA"));
                Assert.Null(CommonUtil.GetDriverPathByBrand("ElvidorTestA"));

                // UpdateRegeditWhenInstallNewDriver marks a brand installed and stores its path,
                // while SetDriverInstalled only sets the flag, so brand B ends up with a null
                // path.
                Assert.True(CommonUtil.UpdateRegeditWhenInstallNewDriver("ElvidorTestA", @"C:\drivers\a.exe"));
                Assert.True(CommonUtil.SetDriverInstalled("ElvidorTestB", true));
                Assert.True(CommonUtil.IsDriverInstalled("ElvidorTestA"));
                Assert.Equal(@"C:\drivers\a.exe", CommonUtil.GetDriverPathByBrand("ElvidorTestA"));
                Assert.True(CommonUtil.IsDriverInstalled("ElvidorTestB"));
                Assert.Null(CommonUtil.GetDriverPathByBrand("ElvidorTestB"));

                // Clearing A's flag leaves B's record untouched.
                Assert.True(CommonUtil.SetDriverInstalled("ElvidorTestA", false));
                Assert.False(CommonUtil.IsDriverInstalled("ElvidorTestA"));
                Assert.True(CommonUtil.IsDriverInstalled("ElvidorTestB"));
            }
            finally
            {
                Delete(CU, @"Software\LANBETEC\LanbetecAssistant\UsbDrivers\ElvidorTestA");
                Delete(CU, @"Software\LANBETEC\LanbetecAssistant\UsbDrivers\ElvidorTestB");
            }
        }

        [Fact]
        public void InstalledDriversAreFoundInEitherUninstallList()
        {
            const string native = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
            const string wow = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\";
            // The native list gets one key and Wow6432Node the other two. The crossed assertions
            // show that QueryInstallInRegedit32 reads only the native list and
            // QueryInstallInRegedit64 only the Wow6432Node one.
            Create(LM, native + SamsungKey);
            Create(LM, wow + "Handset WinDriver");
            Create(LM, wow + ZteKey);
            try
            {
                Assert.True(CommonUtil.QueryInstallInRegedit32(SamsungKey));
                Assert.False(CommonUtil.QueryInstallInRegedit64(SamsungKey));
                Assert.False(CommonUtil.QueryInstallInRegedit32("Handset WinDriver"));
                Assert.True(CommonUtil.QueryInstallInRegedit64("Handset WinDriver"));

                // The Wow6432Node list is read only on a 64-bit OS.
                bool is64 = Environment.Is64BitOperatingSystem;
                // Each brand maps to one fixed key. The first brand's key sits in the native list
                // and the next two in the Wow6432Node list. The last brand's key is not created
                // here, so it is false on any OS.
                Assert.True(CommonUtil.ConfirmDriverInstalled("SAMSUNG"));
                Assert.Equal(is64, CommonUtil.ConfirmDriverInstalled("HUAWEI"));
                Assert.Equal(is64, CommonUtil.ConfirmDriverInstalled("ZTE"));
                Assert.False(CommonUtil.ConfirmDriverInstalled("LANBETEC"));
                // ConfirmDriverThatInstalled takes the uninstall key name itself instead of a
                // brand.
                Assert.Equal(is64, CommonUtil.ConfirmDriverThatInstalled("Handset WinDriver"));
                Assert.False(CommonUtil.ConfirmDriverThatInstalled("Not Installed"));
            }
            finally
            {
                Delete(LM, native + SamsungKey);
                Delete(LM, wow + "Handset WinDriver");
                Delete(LM, wow + ZteKey);
            }
        }

        [Fact]
        public void WindowsUpdateCountsAsStartedOnlyForStartModeTwo()
        {
            const string wu = @"SYSTEM\CurrentControlSet\services\wuauserv";
            try
            {
                // The key exists but has no Start value, which reads as not started.
                Create(LM, wu);
                Assert.False(CommonUtil.IsWindwowsUpdateSatrted());
                // Only a DWord of 2 counts: 3 gives false, and so does the string "2", so the
                // value's kind matters as well as its number.
                Set(LM, wu, "Start", 2, RegistryValueKind.DWord);
                Assert.True(CommonUtil.IsWindwowsUpdateSatrted());
                Set(LM, wu, "Start", 3, RegistryValueKind.DWord);
                Assert.False(CommonUtil.IsWindwowsUpdateSatrted());
                Set(LM, wu, "Start", "2", RegistryValueKind.String);
                Assert.False(CommonUtil.IsWindwowsUpdateSatrted());
            }
            finally
            {
                // Only the Start value is removed; the service key itself is left in place.
                DeleteValue(LM, wu, "Start");
            }
        }

        [Fact]
        public void ComputerIconIsWrittenUnderCurrentUserClasses()
        {
            try
            {
                // An empty icon path is refused with false.
                Assert.False(CommonUtil.UpdateMyComputerIcon(""));
                Assert.True(CommonUtil.UpdateMyComputerIcon(@"C:\icons\computer.ico"));
                // The icon path lands in the unnamed default value of DefaultIcon under the
                // current user's Classes key, which is why the name passed to Get is empty.
                Assert.Equal(@"C:\icons\computer.ico", Get(CU, @"Software\Classes\" + ComputerClsid + @"\DefaultIcon", ""));
            }
            finally
            {
                // The key is removed both there and through ClassesRoot, whose merged view can
                // also show it.
                Delete(CU, @"Software\Classes\" + ComputerClsid);
                Delete(RegistryHive.ClassesRoot, ComputerClsid);
            }
        }

        [Fact]
        public void UrlEncodeEscapesUnsafeBytesInLowercaseHex()
        {
            // A space becomes a plus, and '%', '/', '~' and ':' become lower-case escapes such as
            // %2f, while ( ) * - . _ ! pass through unchanged.
            Assert.Equal("a+b%25%2f%7e%3a(x)*-._!", CommonUtil.UrlEncode("a b%/~:(x)*-._!"));
            // Non-ASCII text is encoded as its UTF-8 bytes, here two escapes for one letter.
            Assert.Equal("%c3%a4", CommonUtil.UrlEncode("ä"));
            Assert.Equal("plain", CommonUtil.UrlEncode("plain"));
        }

        [Fact]
        public void DuplicateNamesAreDroppedByContainmentIgnoringCaseAndEnding()
        {
            // A name is dropped when, ignoring case and extension, it contains or lies inside an
            // earlier kept name. usbdriver contains usb, usb.zip has the same stem, and ot lies
            // inside Other, so the first name of each group survives in its original order.
            string[] names = { "USB.exe", "usbdriver.exe", "usb.zip", "Other.zip", "ot.msi", "Third.msi" };
            Assert.Equal(new[] { "USB.exe", "Other.zip", "Third.msi" }, CommonUtil.RemoveDuplicateStringFromList(names));
        }
    }
}
