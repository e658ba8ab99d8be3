/*
 * Keeps the assistant's update and startup records in the current user's Settings registry key.
 * InitRegistry stores the install path, the installed exe's version code and the startup time.
 * CheckUpdateInfo compares that version code with the updatable one recorded there and, when no
 * downloaded exe backs the newer code, resets the update values through ClearUpdateInfo.
 * NeedUpdateClient runs that check and then starts the updater exe, and GetRecentStartupTime reads
 * back the stored time.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;

namespace Elvidor.Util
{
    public class UpdateHelper
    {
        /// <summary>
        /// Reports an update only when both codes are present, the updatable code is higher and the
        /// new exe exists under %APPDATA%; current 12 with updatable 15 gives true if the file is
        /// there, while 15 with 15 gives false without touching the registry.
        /// </summary>
        private static bool CheckUpdateInfo()
        {
            bool hasUpdate = false;
            using (RegistryKey r_key = CommonUtil.RegOpenCurrentUser())
            using (RegistryKey ass_key = CommonUtil.RegOpenSubKey(r_key, @"SOFTWARE\LANBETEC\LanbetecAssistant\Settings"))
            {
                if (ass_key == null)
                {
                    return false;
                }
                object objVerCode = ass_key.GetValue("VersionCode");
                object objUpdateVerCode = ass_key.GetValue("UpdatableVerCode");
                object objUpdateIsForce = ass_key.GetValue("UpdatableForce");
                if (objVerCode == null || objUpdateVerCode == null)
                {
                    return false;
                }
                uint verCode = Convert.ToUInt32(objVerCode);
                uint updateVerCode = Convert.ToUInt32(objUpdateVerCode);
                hasUpdate = (updateVerCode > verCode);
                if (!hasUpdate)
                {
                    return false;
                }
                string appDataPath = Environment.GetEnvironmentVariable("APPDATA");
                string newExePath = Path.Combine(appDataPath, @"LanbetecAssistant\Applications\LanbetecAssistant.exe");
                hasUpdate = hasUpdate && File.Exists(newExePath);
                // A higher code with no exe on disk cannot be installed, so the update values are
                // reset and later checks stop at the comparison.
                if (!hasUpdate)
                {
                    ClearUpdateInfo();
                }
            }
            return hasUpdate;
        }

        private static void ClearUpdateInfo()
        {
            using (RegistryKey r_key = CommonUtil.RegOpenCurrentUser())
            using (RegistryKey ass_key = CommonUtil.RegOpenSubKey(r_key, @"SOFTWARE\LANBETEC\LanbetecAssistant\Settings"))
            {
                if (ass_key == null)
                {
                    return;
                }
                // Zeroing the code makes any later comparison against a stored VersionCode false;
                // the name, exe and description are blanked with it.
                ass_key.SetValue("UpdatableVerCode", 0, RegistryValueKind.DWord);
                ass_key.SetValue("UpdatableVerName", "", RegistryValueKind.String);
                ass_key.SetValue("UpdatableExe", "", RegistryValueKind.String);
                ass_key.SetValue("UpdatableDesc", "", RegistryValueKind.String);
            }
        }

        public static bool InitRegistry(string installPath)
        {
            RegistryKey r_key = CommonUtil.RegOpenCurrentUser();

            if (r_key == null)
            {
                return false;
            }

            using (r_key)
            {
                using (RegistryKey ass_key = CommonUtil.RegOpenSubKey(r_key, @"SOFTWARE\LANBETEC\LanbetecAssistant\Settings"))
                {
                    if (ass_key == null)
                    {
                        return false;
                    }
                    else
                    {
                        string exePath = Path.Combine(installPath, "LanbetecAssistant.exe");
                        FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(exePath);
                        ass_key.SetValue("InstallPath", installPath, RegistryValueKind.String);
                        ass_key.SetValue("VersionCode", fvi.FilePrivatePart, RegistryValueKind.DWord);
                        ass_key.SetValue("RecentStartupTime",
                            DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                            RegistryValueKind.String);
                        return true;
                    }
                }
            }

        }

        public static bool NeedUpdateClient(string installPath)
        {
            string updateExe = null;
            if (installPath != null)
            {
                updateExe = Path.Combine(installPath, "LanbetecAssistantUpdate.exe");
                bool exist = File.Exists(updateExe);
                if (!exist)
                {
                    throw new TelleliaFatalException("LanbetecAssistantUpdate.exe not exists.",null); 
                }
            }
            // The check runs before the updater is launched, so the result comes from the registry
            // as it stood at that point.
            bool result = CheckUpdateInfo();
            if (updateExe == null)
            {
                return result;
            }
            Process p = new Process();
            p.StartInfo = new ProcessStartInfo(updateExe);
            p.StartInfo.Arguments = "bymain";
            // GetDirectoryName gives the parent of installPath, so C:\Apps\Tool yields C:\Apps,
            // while a trailing separator as in C:\Apps\Tool\ yields C:\Apps\Tool.
            p.StartInfo.WorkingDirectory = Path.GetDirectoryName(installPath);
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            // Close frees the process handle without waiting, so the updater keeps running on its
            // own and this method returns at once.
            p.Close();

            return result;
        }

        /// <summary>
        /// 查询用户上一次启动助手的时间
        /// 若查询失败，返回Now-1个月
        /// </summary>
        /// <returns></returns>
        public static DateTime GetRecentStartupTime()
        {
            using (RegistryKey r_key = CommonUtil.RegOpenCurrentUser())
            using (RegistryKey ass_key = CommonUtil.RegOpenSubKey(r_key, @"SOFTWARE\LANBETEC\LanbetecAssistant\Settings"))
            {
                if (ass_key == null)
                {
                    return DateTime.Now.AddMonths(-1);
                }
                object objRecentStartupTime = ass_key.GetValue("RecentStartupTime");
                if (objRecentStartupTime == null)
                {
                    return DateTime.Now.AddMonths(-1);
                }
                // Convert.ToDateTime parses with the current culture; text that fails to parse
                // falls back to one month before now, like the missing key and missing value
                // cases.
                try
                {
                    return Convert.ToDateTime(objRecentStartupTime.ToString());
                }
                catch
                {
                    return DateTime.Now.AddMonths(-1);
                }
            }
        }

    }
}
