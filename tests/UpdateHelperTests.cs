/*
 * Tests UpdateHelper's startup bookkeeping in the Settings key and its decision whether a
 * downloaded client is newer than the installed one. xUnit builds a new instance for each test, so
 * the constructor and Dispose run around every test. The Settings key is deleted at both ends, and
 * APPDATA points at a new empty temporary folder for the test's duration and is restored
 * afterwards.
 */
using System;
using System.IO;
using Elvidor.Util;
using Microsoft.Win32;
using Xunit;
using static Elvidor.Util.Tests.TestRegistry;

namespace Elvidor.Util.Tests
{
    /// <summary>
    /// The install folder is the test's own output folder, where the build copies the stand-ins
    /// from stubs/ (the main executable carries file version 1.0.0.42).
    /// </summary>
    public class UpdateHelperTests : IDisposable
    {
        private const RegistryHive CU = RegistryHive.CurrentUser;
        private const string Settings = @"SOFTWARE\LANBETEC\LanbetecAssistant\Settings";
        private readonly string _installPath = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string _appData = Path.Combine(Path.GetTempPath(), "ElvidorUtilAppData" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the real APPDATA
        /// before it is redirected.
        /// </summary>
        private readonly string _oldAppData = Environment.GetEnvironmentVariable("APPDATA");

        public UpdateHelperTests()
        {
            Delete(CU, Settings);
            Directory.CreateDirectory(_appData);
            Environment.SetEnvironmentVariable("APPDATA", _appData);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("APPDATA", _oldAppData);
            Directory.Delete(_appData, true);
            Delete(CU, Settings);
        }

        /// <summary>
        /// The fallback is one month before now. It is read before these bounds are computed, so it
        /// can only sit at or below the upper bound; the minute below allows for a slow run.
        /// </summary>
        private static void AssertAboutAMonthAgo(DateTime time)
        {
            Assert.InRange(time, DateTime.Now.AddMonths(-1).AddMinutes(-1), DateTime.Now.AddMonths(-1));
        }

        [Fact]
        public void WithoutTheSettingsKeyNothingIsRecordedOrPending()
        {
            // Without the key every call takes its fallback: no registration, a month-old startup
            // time and no pending update, and none of the calls leaves the key behind.
            Assert.False(UpdateHelper.InitRegistry(_installPath));
            AssertAboutAMonthAgo(UpdateHelper.GetRecentStartupTime());
            Assert.False(UpdateHelper.NeedUpdateClient(_installPath));
            Assert.Null(RegistryKey.OpenBaseKey(CU, RegistryView.Default).OpenSubKey(Settings));
        }

        [Fact]
        public void InitRegistryRecordsTheInstallAndTheStartupTime()
        {
            // The client's installer makes the Settings key, never the library.
            Create(CU, Settings);
            DateTime before = DateTime.Now.AddSeconds(-1);
            Assert.True(UpdateHelper.InitRegistry(_installPath));
            Assert.Equal(_installPath, Get(CU, Settings, "InstallPath"));
            Assert.Equal(42, Get(CU, Settings, "VersionCode"));
            Assert.InRange(UpdateHelper.GetRecentStartupTime(), before, DateTime.Now);

            // An unparsable RecentStartupTime falls back to a month ago, like a missing one.
            Set(CU, Settings, "RecentStartupTime", "not a time", RegistryValueKind.String);
            AssertAboutAMonthAgo(UpdateHelper.GetRecentStartupTime());
        }

        [Fact]
        public void AMissingUpdaterIsFatal()
        {
            // The temporary APPDATA folder holds no updater, so using it as the install path makes
            // NeedUpdateClient throw the fatal exception.
            Assert.Throws<TelleliaFatalException>(() => UpdateHelper.NeedUpdateClient(_appData));
        }

        [Fact]
        public void AnUpdateIsPendingOnlyForAHigherDownloadedVersion()
        {
            Create(CU, Settings);
            Assert.True(UpdateHelper.InitRegistry(_installPath));
            // The installed code is 42, so both a missing pending code and an equal one mean no
            // update.
            Assert.False(UpdateHelper.NeedUpdateClient(_installPath));
            Set(CU, Settings, "UpdatableVerCode", 42, RegistryValueKind.DWord);
            Assert.False(UpdateHelper.NeedUpdateClient(_installPath));

            // Pending but not downloaded: the pending entry is cleared.
            Set(CU, Settings, "UpdatableVerCode", 43, RegistryValueKind.DWord);
            Set(CU, Settings, "UpdatableVerName", "1.0.0.43", RegistryValueKind.String);
            // Clearing sets the code to 0 and the name to an empty string rather than deleting the
            // values.
            Assert.False(UpdateHelper.NeedUpdateClient(_installPath));
            Assert.Equal(0, Get(CU, Settings, "UpdatableVerCode"));
            Assert.Equal("", Get(CU, Settings, "UpdatableVerName"));

            Set(CU, Settings, "UpdatableVerCode", 43, RegistryValueKind.DWord);
            // An empty file at this path under the redirected APPDATA is enough to count as
            // downloaded. Pending code 43 then beats the installed 42, and the entry is kept.
            string downloaded = Path.Combine(_appData, "LanbetecAssistant", "Applications");
            Directory.CreateDirectory(downloaded);
            File.WriteAllText(Path.Combine(downloaded, "LanbetecAssistant.exe"), "");
            Assert.True(UpdateHelper.NeedUpdateClient(_installPath));
            Assert.Equal(43, Get(CU, Settings, "UpdatableVerCode"));
        }
    }
}
