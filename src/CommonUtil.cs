/*
 * Collects static Windows helpers, most of them built on the registry: OS bitness and version
 * checks, per-brand driver state under HKCU\Software\LANBETEC\LanbetecAssistant\UsbDrivers,
 * lookups of Uninstall entries under HKLM, a check on the wuauserv start setting, an icon setting,
 * a byte-level URL encoder and a list deduplicator. Registry methods start from
 * RegOpenLocalMachine, RegOpenCurrentUser or RegOpenClassesRoot and then walk down one level at a
 * time. At each level they test for the child with TestHasSubRegKey, then either create it or open
 * it with RegOpenSubKey, so even pure queries can leave new empty keys behind. The RegOpen helpers
 * hand their keys to the caller, and the higher-level methods dispose what they open, innermost
 * key first. The only shared state is the static logger, and no method needs another to be called
 * first.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Microsoft.Win32;
using log4net;

namespace Elvidor.Util
{
    /// <summary>
    /// Holds no instance state: every member is static, and the logger set in the static
    /// constructor is the only field.
    /// </summary>
    public class CommonUtil
    {
        /// <summary>
        /// Used by the registry helpers to record failures that they then turn into null or false
        /// results, or into a TelleliaFatalException.
        /// </summary>
        private static ILog _logger;

        static CommonUtil()
        {
            // Runs once before any member is used, so every logging call below goes to the logger
            // named App.
            _logger = LogManager.GetLogger("App");
        }

        /// <summary>
        /// 判断操作系统是32位 还是64位
        /// </summary>
        /// <returns></returns>
        public static string Distinguish64or32System()
        {
            // Reflects the operating system, not the process: a 32-bit process on 64-bit Windows
            // still gets "64". Callers compare the result as a string, as ConfirmDriverInstalled
            // does with "32".
            if (Environment.Is64BitOperatingSystem)
            {
                return "64";
            }
            else
            {
                return "32";
            }
        }

        /// <summary>
        /// 仅判断是否是window7 系统
        /// </summary>
        /// <returns>true 是win7, false 非win7 系统</returns>
        public static bool IsWin7System()
        {
            // Version 6.1 alone does not settle the answer, because server editions report the
            // same number, so the InstallationType value under CurrentVersion is read to tell them
            // apart.
            Version osVersion = Environment.OSVersion.Version;
            if(osVersion.Major ==6 && osVersion.Minor == 1)
            {
                RegistryKey lmKey = null;
                RegistryKey osKey = null;

                // RegOpenLocalMachine either returns a key or throws, so only the subkey result
                // needs a null check here.
                lmKey = RegOpenLocalMachine();
                osKey = RegOpenSubKey(lmKey, @"Software\Microsoft\Windows NT\CurrentVersion") ;
                if (osKey == null)
                {
                    lmKey.Dispose();
                    return false;
                }
                // A missing InstallationType value makes ToString throw NullReferenceException.
                string installType = osKey.GetValue("InstallationType").ToString();
                osKey.Dispose();
                lmKey.Dispose();
                // The comparison ignores case, so "client" or "CLIENT" also count; any other
                // installation type falls through to false.
                if (string.Compare(installType, "Client", true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断是否大于等于 winows7 系统
        /// </summary>
        /// <returns>true </returns>
        public static bool IsUpAndWin7System()
        {
            Version osVersion = Environment.OSVersion.Version;
            // Uses the same 6.1 registry check as IsWin7System, while the later branches accept
            // newer versions without reading the registry. Examples: 6.1 with type Client gives
            // true, 6.1 with another type gives false, 6.2 and 6.3 give true, 10.0 gives true
            // through Major > 6, and 6.0 or 5.1 give false.
            if (osVersion.Major == 6 && osVersion.Minor == 1)
            {
                RegistryKey lmKey = null;
                RegistryKey osKey = null;

                lmKey = RegOpenLocalMachine();
                osKey = RegOpenSubKey(lmKey, @"Software\Microsoft\Windows NT\CurrentVersion");
                if (osKey == null)
                {
                    lmKey.Dispose();
                    return false;
                }
                string installType = osKey.GetValue("InstallationType").ToString();
                osKey.Dispose();
                lmKey.Dispose();
                if (string.Compare(installType, "Client", true) == 0)
                {
                    return true;
                }
            }
            else if(osVersion.Major == 6 && osVersion.Minor > 1)
            {
                return true;
            }
            else if(osVersion.Major > 6)
            {
                return true;
            }
            return false;
        }


        #region 注册表操作

        public static RegistryKey RegOpenLocalMachine()
        {
            // Asks for the 64-bit view first, so on 64-bit Windows a 32-bit process still reads
            // the native keys rather than the Wow6432Node redirect. On 32-bit Windows the request
            // is served from the single view that exists there.
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);

            if (baseKey == null)
            {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            }

            // Callers rely on a non-null result, so a failure is logged and raised as
            // TelleliaFatalException instead of being returned.
            if (baseKey == null)
            {
                _logger.Error("RegOpenLocalMachine return null reference");
                throw new TelleliaFatalException("Open registry key LocalMachine failed.");
            }

            return baseKey;
        }

        public static RegistryKey RegOpenCurrentUser()
        {
            // Follows the same 64-then-32 view order and throw-on-failure rule as
            // RegOpenLocalMachine, applied to HKCU.
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);

            if (baseKey == null)
            {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);
            }

            if (baseKey == null)
            {
                _logger.Error("RegOpenCurrentUser return null reference");
                throw new TelleliaFatalException("Open registry key CurrentUser failed.");
            }

            return baseKey;
        }

        public static RegistryKey RegOpenClassesRoot()
        {
            // Follows the same pattern for HKCR; UpdateMyComputerIcon is the caller of this one.
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry64);

            if (baseKey == null)
            {
                baseKey = RegistryKey.OpenBaseKey(RegistryHive.ClassesRoot, RegistryView.Registry32);
            }

            if (baseKey == null)
            {
                _logger.Error("RegOpenClassesRoot return null reference");
                throw new TelleliaFatalException("Open registry key ClassesRoot failed.");
            }

            return baseKey;
        }

        /// <summary>
        /// Opens with full-control read/write access, so callers can create or delete under the
        /// returned key. Where that access is denied, as under LocalMachine for a process that is
        /// not elevated, the key is opened read-only. Any other exception, such as a null root, is
        /// logged and turned into null. A missing key also gives null, but is only logged.
        /// </summary>
        public static RegistryKey RegOpenSubKey(RegistryKey root, string path)
        {
            RegistryKey subKey = null;

            string rootPath = null;
            try
            {
                // Name is read inside the try, so a null root is caught below and still gets a log
                // line, with the root shown as empty.
                rootPath = root.Name;
                try
                {
                    // ReadWriteSubTree makes keys opened through the result writable as well,
                    // which callers need when they call CreateSubKey, SetValue or DeleteSubKey
                    // further down.
                    subKey = root.OpenSubKey(path, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
                }
                catch (System.Security.SecurityException)
                {
                    // The read-only fallback still serves lookups and GetValue, but a
                    // CreateSubKey, SetValue or DeleteSubKey on this key throws. Callers that
                    // write below it must expect that.
                    subKey = root.OpenSubKey(path, false);
                }
            }
            catch (Exception e)
            {
                _logger.Error("RegOpenSubKey at " + rootPath + " exception " + e.Message + ". path=" + path);
                return null;
            }

            if (subKey == null)
            {
                _logger.Error("RegOpenSubKey at " + rootPath + " null return. path=" + path);
            }

            return subKey;
        }

        public static void RegSetValue(RegistryKey registryKey, string name, object value)
        {
            try
            {
                // Any exception from SetValue, such as one from a read-only key or an unsupported
                // value type, is discarded, so the caller gets no signal that nothing was written.
                registryKey.SetValue(name, value);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 删除注册表项
        /// </summary>
        /// <param name="keyParent">父key</param>
        /// <param name="subKeyName">需要删除的key</param>
        public static bool RecurseDeleteRegKey(RegistryKey keyParent, string subKeyName)
        {
            // Open the child.
            RegistryKey childKey = RegOpenSubKey(keyParent, subKeyName);
            // Covers both a missing child and one that RegOpenSubKey could not open; in either
            // case nothing is deleted and false is returned.
            if (childKey == null)
            {
                _logger.Error("Delete an RegisteryKey '" + subKeyName + "' not exists in " + keyParent.Name);
                return false;
            }

            string[] potentialKeyToBeDeleted = null;
            string keyParentName = null;

            try
            {
                // Reading the parent's Name inside the try keeps a failure there from escaping. If
                // enumeration fails, the child handle is closed before false is returned.
                keyParentName = keyParent.Name;
                potentialKeyToBeDeleted = childKey.GetSubKeyNames();
            }
            catch (Exception e)
            {
                _logger.Error("GetSubKeyNames '" + keyParentName + " failed. " + e.Message);
                childKey.Dispose();
                return false;
            }

            // Note that we use array here so that we won't change the
            // registry key while enumerating it, something that 
            // is against .net rules of enumeration.
            if (potentialKeyToBeDeleted != null)
            {
                foreach (string realKeyToBeDeleted in potentialKeyToBeDeleted)
                {
                    // Recursion is depth first, so a key is only deleted after all of its
                    // descendants are gone, as DeleteSubKey refuses keys that still have subkeys.
                    // Example: deleting A, whose children are B and C, with D under C, removes B,
                    // then D, then C, then A. The first failure stops the walk and returns false,
                    // and the keys already removed stay removed.
                    if (!RecurseDeleteRegKey(childKey, realKeyToBeDeleted))
                    {
                        childKey.Dispose();
                        return false;
                    }
                }
            }

            // do the actual deletion
            childKey.Dispose();

            try
            {
                // The child handle was closed just above, so only the parent's handle is held
                // while the now-empty key is removed. keyParent must be writable: a read-only
                // parent makes DeleteSubKey throw, which is logged and returned as false.
                keyParent.DeleteSubKey(subKeyName);
            }
            catch (Exception e)
            {
                _logger.Error("DeleteSubKey '" + subKeyName + "' in " + keyParentName + " failed. " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Name matching ignores case (ordinal), as registry names do, so "lanbetec" matches
        /// "LANBETEC".
        /// </summary>
        public static bool TestHasSubRegKey(RegistryKey parent, string keyName)
        {
            string[] subKeyNames = null;

            string path = null;
            try
            {
                path = parent.Name;
                // A null parent and a failed enumeration both end in the catch and return false,
                // the same answer as a missing child.
                subKeyNames = parent.GetSubKeyNames();
            }
            catch (Exception e)
            {
                _logger.Error("GetSubKeyNames of '" + path + "' failed. " + e.Message);
                return false;
            }

            if (subKeyNames != null)
            {
                // Scans every child name in turn and returns false when none of them matches.
                foreach (string key in subKeyNames)
                {
                    if (string.Equals(keyName, key, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// 获取驱动安装的状态
        /// </summary>
        /// <param name="brand">品牌：LANBETEC,SAMSUNG</param>
        public static bool IsDriverInstalled(string brand)
        {
            bool retVal = false;

            // Walks HKCU\Software\LANBETEC\LanbetecAssistant\UsbDrivers\brand and creates any
            // level that is missing, so the first call for a new brand leaves an empty brand key
            // and reports false. A level that cannot be opened throws TelleliaFatalException, and
            // CreateSubKey errors are not caught, so they also reach the caller.
            RegistryKey cukey = RegOpenCurrentUser();
            RegistryKey swKey = RegOpenSubKey(cukey, "Software");
            if(swKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software failed.");
            }
            RegistryKey lanbetecKey = null;
            if (!TestHasSubRegKey(swKey, "LANBETEC"))
            {
                lanbetecKey = swKey.CreateSubKey("LANBETEC");
            }
            else
            {
                lanbetecKey = RegOpenSubKey(swKey, "LANBETEC");
            }
            if (lanbetecKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC failed.");
            }
            
            RegistryKey assKey = null;
            if (!TestHasSubRegKey(lanbetecKey, "LanbetecAssistant"))
            {
                assKey = lanbetecKey.CreateSubKey("LanbetecAssistant");
            }
            else
            {
                assKey = RegOpenSubKey(lanbetecKey, "LanbetecAssistant");
            }
            if (assKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant failed.");
            }
            
            RegistryKey usbKey = null;
            if (!TestHasSubRegKey(assKey, "UsbDrivers"))
            {
                usbKey = assKey.CreateSubKey("UsbDrivers");
            }
            else
            {
                usbKey = RegOpenSubKey(assKey, "UsbDrivers");
            }
            if (usbKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant\\UsbDrivers failed.");
            }

            RegistryKey driverKey = null;
            // The lookup ignores case in TestHasSubRegKey, and registry names do as well, so
            // "samsung" and "SAMSUNG" share one key.
            if (!TestHasSubRegKey(usbKey, brand))
            {
                driverKey = usbKey.CreateSubKey(brand);
            }
            else
            {
                driverKey = RegOpenSubKey(usbKey, brand);
            }
            if (driverKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant\\UsbDrivers\\brand failed.");
            }

            // A missing or empty-string value means not installed. Otherwise the value is read as
            // a DWORD, which GetValue returns as a boxed int, and only 1 counts. Example: after
            // SetDriverInstalled(brand, true) the stored DWORD is 1 and this returns true; after
            // SetDriverInstalled(brand, false) it is 0 and this returns false.
            object valueObj = driverKey.GetValue("IsInstalled");
            if (valueObj == null || valueObj.Equals(""))
            {
                retVal = false;
            }
            else
            {
                int value = (int)valueObj;
                if (value == 1)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }

            driverKey.Dispose();
            usbKey.Dispose();
            assKey.Dispose();
            lanbetecKey.Dispose();
            swKey.Dispose();
            cukey.Dispose();

            return retVal;
        }


        /// <summary>
        /// 设置驱动安装的状态
        /// </summary>
        /// <param name="brand">品牌：LANBETEC,SAMSUNG</param>
        /// <param name="isInstalled">安装更新状态 true false</param>
        public static bool SetDriverInstalled(string brand, bool isInstalled)
        {
            // Uses the same create-or-open walk as IsDriverInstalled, so the brand key exists
            // after the call even if it did not before. With the DWord kind the bool is stored as
            // an integer, true as 1 and false as 0, which is the form IsDriverInstalled reads
            // back. The result is always true, and failures surface only as exceptions.
            RegistryKey cukey = RegOpenCurrentUser();
            RegistryKey swKey = RegOpenSubKey(cukey, "Software");
            if (swKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software failed.");
            }
            RegistryKey lanbetecKey = null;
            if (!TestHasSubRegKey(swKey, "LANBETEC"))
            {
                lanbetecKey = swKey.CreateSubKey("LANBETEC");
            }
            else
            {
                lanbetecKey = RegOpenSubKey(swKey, "LANBETEC");
            }
            if (lanbetecKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC failed.");
            }

            RegistryKey assKey = null;
            if (!TestHasSubRegKey(lanbetecKey, "LanbetecAssistant"))
            {
                assKey = lanbetecKey.CreateSubKey("LanbetecAssistant");
            }
            else
            {
                assKey = RegOpenSubKey(lanbetecKey, "LanbetecAssistant");
            }
            if (assKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant failed.");
            }

            RegistryKey usbKey = null;
            if (!TestHasSubRegKey(assKey, "UsbDrivers"))
            {
                usbKey = assKey.CreateSubKey("UsbDrivers");
            }
            else
            {
                usbKey = RegOpenSubKey(assKey, "UsbDrivers");
            }
            if (usbKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant\\UsbDrivers failed.");
            }

            RegistryKey driverKey = null;
            if (!TestHasSubRegKey(usbKey, brand))
            {
                driverKey = usbKey.CreateSubKey(brand);
            }
            else
            {
                driverKey = RegOpenSubKey(usbKey, brand);
            }
            if (driverKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant\\UsbDrivers\\brand failed.");
            }

            //设置驱动的安装状态
            driverKey.SetValue("IsInstalled", isInstalled, RegistryValueKind.DWord);

            driverKey.Dispose();
            usbKey.Dispose();
            assKey.Dispose();
            lanbetecKey.Dispose();
            swKey.Dispose();
            cukey.Dispose();

            return true;
        }

        /// <summary>
        /// 升级驱动，并修改注册表值,需要修改两个值，DriverLocalPath=XXX; isInstalled=1;
        /// </summary>
        /// <param name="brand">品牌：LANBETEC,SAMSUNG</param>
        public static bool UpdateRegeditWhenInstallNewDriver(string brand, string driverPath)
        {
            // Uses the same walk as SetDriverInstalled and then makes two writes to the brand key:
            // DriverLocalPath as a string and IsInstalled as DWORD 1. Afterwards IsDriverInstalled
            // returns true for this brand, and GetDriverPathByBrand returns driverPath, or null if
            // driverPath was empty.
            RegistryKey cukey = RegOpenCurrentUser();
            RegistryKey swKey = RegOpenSubKey(cukey, "Software");
            if (swKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software failed.");
            }
            RegistryKey lanbetecKey = null;
            if (!TestHasSubRegKey(swKey, "LANBETEC"))
            {
                lanbetecKey = swKey.CreateSubKey("LANBETEC");
            }
            else
            {
                lanbetecKey = RegOpenSubKey(swKey, "LANBETEC");
            }
            if (lanbetecKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC failed.");
            }

            RegistryKey assKey = null;
            if (!TestHasSubRegKey(lanbetecKey, "LanbetecAssistant"))
            {
                assKey = lanbetecKey.CreateSubKey("LanbetecAssistant");
            }
            else
            {
                assKey = RegOpenSubKey(lanbetecKey, "LanbetecAssistant");
            }
            if (assKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant failed.");
            }

            RegistryKey usbKey = null;
            if (!TestHasSubRegKey(assKey, "UsbDrivers"))
            {
                usbKey = assKey.CreateSubKey("UsbDrivers");
            }
            else
            {
                usbKey = RegOpenSubKey(assKey, "UsbDrivers");
            }
            if (usbKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant\\UsbDrivers failed.");
            }

            RegistryKey driverKey = null;
            if (!TestHasSubRegKey(usbKey, brand))
            {
                driverKey = usbKey.CreateSubKey(brand);
            }
            else
            {
                driverKey = RegOpenSubKey(usbKey, brand);
            }
            if (driverKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant\\UsbDrivers\\brand failed.");
            }
                
            // The path is written before IsInstalled, so if this write throws, for example on a
            // null driverPath, the installed flag is left as it was.
            driverKey.SetValue("DriverLocalPath", driverPath);
            driverKey.SetValue("IsInstalled", true, RegistryValueKind.DWord);

            driverKey.Dispose();
            usbKey.Dispose();
            assKey.Dispose();
            lanbetecKey.Dispose();
            swKey.Dispose();
            cukey.Dispose();

            return true;
        }


        /// <summary>
        /// 从注册表中读取驱动升级路径
        /// </summary>
        /// <param name="brand">HUAWEI SAMSUNG LANBETEC ZTE 大小写严格匹配</param>
        public static string GetDriverPathByBrand(string brand)
        {
            string retVal = null;

            // Uses the same create-or-open walk as the other driver methods, so a brand seen for
            // the first time gets an empty key and a null result. Brand matching here also ignores
            // case, because TestHasSubRegKey and the registry both do.
            RegistryKey cukey = RegOpenCurrentUser();
            RegistryKey swKey = RegOpenSubKey(cukey, "Software");
            if (swKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software failed.");
            }
            RegistryKey lanbetecKey = null;
            if (!TestHasSubRegKey(swKey, "LANBETEC"))
            {
                lanbetecKey = swKey.CreateSubKey("LANBETEC");
            }
            else
            {
                lanbetecKey = RegOpenSubKey(swKey, "LANBETEC");
            }
            if (lanbetecKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC failed.");
            }

            RegistryKey assKey = null;
            if (!TestHasSubRegKey(lanbetecKey, "LanbetecAssistant"))
            {
                assKey = lanbetecKey.CreateSubKey("LanbetecAssistant");
            }
            else
            {
                assKey = RegOpenSubKey(lanbetecKey, "LanbetecAssistant");
            }
            if (assKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant failed.");
            }

            RegistryKey usbKey = null;
            if (!TestHasSubRegKey(assKey, "UsbDrivers"))
            {
                usbKey = assKey.CreateSubKey("UsbDrivers");
            }
            else
            {
                usbKey = RegOpenSubKey(assKey, "UsbDrivers");
            }
            if (usbKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant\\UsbDrivers failed.");
            }

            RegistryKey driverKey = null;
            if (!TestHasSubRegKey(usbKey, brand))
            {
                driverKey = usbKey.CreateSubKey(brand);
            }
            else
            {
                driverKey = RegOpenSubKey(usbKey, brand);
            }
            if (driverKey == null)
            {
                throw new TelleliaFatalException("Open HKCU\\Software\\LANBETEC\\LanbetecAssistant\\UsbDrivers\\brand failed.");
            }

            // A missing value and an empty string both give null, so callers cannot tell "never
            // set" from "set to empty". Any other value is returned through ToString.
            object valueObj = driverKey.GetValue("DriverLocalPath");
            if (valueObj == null || valueObj.Equals(""))
            {
                retVal = null;
            }
            else
            {
                retVal = valueObj.ToString();
            }

            driverKey.Dispose();
            usbKey.Dispose();
            assKey.Dispose();
            lanbetecKey.Dispose();
            swKey.Dispose();
            cukey.Dispose();

            return retVal;
        }


        /// <summary>
        /// 校验驱动是否已经安装
        /// </summary>
        /// <param name="brand">品牌字符串 大小写严格匹配</param>
        public static bool ConfirmDriverInstalled(string brand)
        {
            bool retVal = false;

            // Maps a brand to the name of its entry under the Windows Uninstall key. The names are
            // used as literal key names and matched without regard to case. A null brand makes the
            // first CompareTo throw.
            string regKey = null;
            // CompareTo is culture-sensitive rather than ordinal. Any brand other than these
            // three, including LANBETEC, returns false without a registry check.
            if (brand.CompareTo("HUAWEI") == 0)
            {
                regKey = "Handset WinDriver";
            }
            else if (brand.CompareTo("SAMSUNG") == 0)
            {
                regKey = "{D0795B21-0CDA-4a92-AB9E-6E92D8111E44}";
            }
            else if (brand.CompareTo("ZTE") == 0)
            {
                regKey = "{28FEE3FB-72DF-4EB2-9F1C-EB9E1906C09E}_is1";
            }
            else
            {
                regKey = null;
            }

            if (regKey == null)
            {
                return false;
            }

            // The bitness of the OS, not of the process, picks the branch. On 32-bit Windows only
            // QueryInstallInRegedit32 is called, which keeps the Wow6432Node walk, and the key
            // creation it may do, off that system.
            string sysType = Distinguish64or32System();
            if (sysType.CompareTo("32") == 0)
            {
                retVal = QueryInstallInRegedit32(regKey);
            }
            else
            {
                // On a 64-bit OS the native Uninstall key is checked first, and the Wow6432Node
                // one only when the first check fails. Both lookups use the case-insensitive match
                // in TestHasSubRegKey.
                retVal = QueryInstallInRegedit32(regKey);
                if (!retVal)
                {
                    retVal = QueryInstallInRegedit64(regKey);
                }
            }
            return retVal;
        }

        /// <summary>
        /// 校验驱动是否已经安装
        /// </summary>
        /// <param name="regKey">卸载信息中的注册表项名称 不区分大小写</param>
        public static bool ConfirmDriverThatInstalled(string regKey)
        {
            // Takes the Uninstall entry name directly instead of a brand, then uses the same
            // 32-then-64 lookup order as ConfirmDriverInstalled. Example: a name found only under
            // Wow6432Node makes the first lookup false and the second true.
            bool retVal = false;

            string sysType = Distinguish64or32System();
            if (sysType.CompareTo("32") == 0)
            {
                retVal = QueryInstallInRegedit32(regKey);
            }
            else
            {
                retVal = QueryInstallInRegedit32(regKey);
                if (!retVal)
                {
                    retVal = QueryInstallInRegedit64(regKey);
                }
            }

            return retVal;
        }

        public static bool QueryInstallInRegedit32(string regKey)
        {
            bool retVal = false;

            // Through RegOpenLocalMachine this reads the 64-bit view on 64-bit Windows, so it
            // checks the native SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall key and not a
            // redirected one. Missing levels are created, which under HKLM needs a process with
            // the rights to write there, and CreateSubKey errors are not caught here.
            RegistryKey lmKey = RegOpenLocalMachine();
            RegistryKey swKey = RegOpenSubKey(lmKey, "SOFTWARE");
            if (swKey == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software failed.");
            }
            RegistryKey microsoftKey = null;
            if (!TestHasSubRegKey(swKey, "Microsoft"))
            {
                microsoftKey = swKey.CreateSubKey("Microsoft");
            }
            else
            {
                microsoftKey = RegOpenSubKey(swKey, "Microsoft");
            }
            if (microsoftKey == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software\\Microsoft failed.");
            }

            RegistryKey windowsKey = null;
            if (!TestHasSubRegKey(microsoftKey, "Windows"))
            {
                windowsKey = microsoftKey.CreateSubKey("Windows");
            }
            else
            {
                windowsKey = RegOpenSubKey(microsoftKey, "Windows");
            }
            if (windowsKey == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software\\Microsoft\\Windows failed.");
            }

            RegistryKey cVersionKey = null;
            if (!TestHasSubRegKey(windowsKey, "CurrentVersion"))
            {
                cVersionKey = windowsKey.CreateSubKey("CurrentVersion");
            }
            else
            {
                cVersionKey = RegOpenSubKey(windowsKey, "CurrentVersion");
            }
            if (cVersionKey == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software\\Microsoft\\Windows\\CurrentVersion failed.");
            }

            RegistryKey uninstallKey = null;
            if (!TestHasSubRegKey(cVersionKey, "Uninstall"))
            {
                uninstallKey = cVersionKey.CreateSubKey("Uninstall");
            }
            else
            {
                uninstallKey = RegOpenSubKey(cVersionKey, "Uninstall");
            }
            if (uninstallKey == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall failed.");
            }

            // True only when Uninstall has a direct child whose name equals regKey, ignoring case;
            // the values inside that entry are not examined.
            retVal = TestHasSubRegKey(uninstallKey, regKey);

            uninstallKey.Dispose();
            cVersionKey.Dispose();
            windowsKey.Dispose();
            microsoftKey.Dispose();
            swKey.Dispose();
            lmKey.Dispose();
            return retVal;
        }

        public static bool QueryInstallInRegedit64(string regKey)
        {
            bool retVal = false;

            // Walks the same path as QueryInstallInRegedit32 but through SOFTWARE\Wow6432Node,
            // where 32-bit installers on 64-bit Windows have their Uninstall entries redirected.
            // The same create-on-missing rule applies, to Wow6432Node itself as well.
            RegistryKey lmKey = RegOpenLocalMachine();
            RegistryKey swKey = RegOpenSubKey(lmKey, "SOFTWARE");
            if (swKey == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software failed.");
            }
            RegistryKey wow64Key = null;
            if (!TestHasSubRegKey(swKey, "Wow6432Node"))
            {
                wow64Key = swKey.CreateSubKey("Wow6432Node");
            }
            else
            {
                wow64Key = RegOpenSubKey(swKey, "Wow6432Node");
            }
            if (wow64Key == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software\\Wow6432Node failed.");
            }
            
            RegistryKey microsoftKey = null;
            if (!TestHasSubRegKey(wow64Key, "Microsoft"))
            {
                microsoftKey = wow64Key.CreateSubKey("Microsoft");
            }
            else
            {
                microsoftKey = RegOpenSubKey(wow64Key, "Microsoft");
            }
            if (microsoftKey == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software\\Wow6432Node\\Microsoft failed.");
            }

            RegistryKey windowsKey = null;
            if (!TestHasSubRegKey(microsoftKey, "Windows"))
            {
                windowsKey = microsoftKey.CreateSubKey("Windows");
            }
            else
            {
                windowsKey = RegOpenSubKey(microsoftKey, "Windows");
            }
            if (windowsKey == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software\\Wow6432Node\\Microsoft\\Windows failed.");
            }

            RegistryKey cVersionKey = null;
            if (!TestHasSubRegKey(windowsKey, "CurrentVersion"))
            {
                cVersionKey = windowsKey.CreateSubKey("CurrentVersion");
            }
            else
            {
                cVersionKey = RegOpenSubKey(windowsKey, "CurrentVersion");
            }
            if (cVersionKey == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion failed.");
            }

            RegistryKey uninstallKey = null;
            if (!TestHasSubRegKey(cVersionKey, "Uninstall"))
            {
                uninstallKey = cVersionKey.CreateSubKey("Uninstall");
            }
            else
            {
                uninstallKey = RegOpenSubKey(cVersionKey, "Uninstall");
            }
            if (uninstallKey == null)
            {
                throw new TelleliaFatalException("Open HKLM\\Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall failed.");
            }

            retVal = TestHasSubRegKey(uninstallKey, regKey);

            uninstallKey.Dispose();
            cVersionKey.Dispose();
            windowsKey.Dispose();
            microsoftKey.Dispose();
            wow64Key.Dispose();
            swKey.Dispose();
            lmKey.Dispose();
            return retVal;
        }

        /// <returns><c>true</c> if the Windows Update service (wuauserv) starts automatically, <c>false</c> otherwise.</returns>
        public static bool IsWindwowsUpdateSatrted()
        {
            // All keys start as null so that the finally block closes only the ones that were
            // actually opened, whichever step failed.
            RegistryKey lmKey = null;
            RegistryKey sysKey = null;
            RegistryKey curKey = null;
            RegistryKey srvKey = null;
            RegistryKey wupdKey = null;

            bool retVal = false;
            // Every failure inside the try is caught and reported as false rather than raised,
            // including the TelleliaFatalException throws below and a failed CreateSubKey.
            try
            {
                lmKey = RegOpenLocalMachine();
                sysKey = RegOpenSubKey(lmKey, "SYSTEM");
                if (sysKey == null)
                {
                    throw new TelleliaFatalException("Open HKLM\\SYSTEM failed.");
                }

                // Missing levels are created rather than reported. Under HKLM\SYSTEM that write
                // fails for a process without the needed rights, and the catch turns the failure
                // into false.
                if (!TestHasSubRegKey(sysKey, "CurrentControlSet"))
                {
                    curKey = sysKey.CreateSubKey("CurrentControlSet");
                }
                else
                {
                    curKey = RegOpenSubKey(sysKey, "CurrentControlSet");
                }
                if (curKey == null)
                {
                    throw new TelleliaFatalException("Open HKLM\\SYSTEM\\CurrentControlSet failed.");
                }

                if (!TestHasSubRegKey(curKey, "services"))
                {
                    srvKey = curKey.CreateSubKey("services");
                }
                else
                {
                    srvKey = RegOpenSubKey(curKey, "services");
                }
                if (srvKey == null)
                {
                    throw new TelleliaFatalException("Open HKLM\\SYSTEM\\CurrentControlSet\\services failed.");
                }

                if (!TestHasSubRegKey(srvKey, "wuauserv"))
                {
                    wupdKey = srvKey.CreateSubKey("wuauserv");
                }
                else
                {
                    wupdKey = RegOpenSubKey(srvKey, "wuauserv");
                }
                if (wupdKey == null)
                {
                    throw new TelleliaFatalException("Open HKLM\\SYSTEM\\CurrentControlSet\\services\\wuauserv failed.");
                }

                retVal = false;
                // Only a Start value of exactly 2 gives true. Example: a Start of 3 or 4 gives
                // false and a missing value gives false. A value that is not an int makes the cast
                // throw, and the catch turns that into false too.
                object valueObj = wupdKey.GetValue("Start");
                if (valueObj == null || valueObj.Equals(""))
                {
                    retVal = false;
                }
                else
                {
                    int value = (int)valueObj;
                    if (value == 2)
                    {
                        retVal = true;
                    }
                }
            }
            catch (Exception)
            {
                // The finally block still runs after this return, so every key that was opened is
                // closed.
                return false;
            }
            finally
            {
                if (wupdKey != null)
                    wupdKey.Dispose();
                if (srvKey != null)
                    srvKey.Dispose();
                if (curKey != null)
                    curKey.Dispose();
                if (sysKey != null)
                    sysKey.Dispose();
                if (lmKey != null)
                    lmKey.Dispose();
            }

            return retVal;
        }

        public static bool UpdateMyComputerIcon(string iconPath)
        {
            // A null or empty path is refused before any registry key is touched.
            if (string.IsNullOrEmpty(iconPath))
            {
                return false;
            }

            RegistryKey clsidKey = null;
            RegistryKey clsidAll = null;
            RegistryKey computerKey = null;
            RegistryKey iconKey = null;

            //HKEY_CLASSES_ROOT
            try
            {
                // The first pass writes under HKCR. Its errors are swallowed by the empty catch,
                // so a process that cannot write there still goes on to the per-user pass, and
                // this pass has no effect on the return value.
                clsidKey = RegOpenClassesRoot();
                clsidAll = RegOpenSubKey(clsidKey, "CLSID");
                if (clsidAll == null)
                {
                    throw new TelleliaFatalException("Open HKCR\\CLSID failed.");
                }

                // The class key and its DefaultIcon child are created when missing, so one call
                // can build the whole branch from nothing.
                if (!TestHasSubRegKey(clsidAll, "{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7}"))
                {
                    computerKey = clsidAll.CreateSubKey("{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7}");
                }
                else
                {
                    computerKey = RegOpenSubKey(clsidAll, "{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7}");
                }
                if (computerKey == null)
                {
                    throw new TelleliaFatalException("Open HKCR\\CLSID\\{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7} failed.");
                }

                if (!TestHasSubRegKey(computerKey, "DefaultIcon"))
                {
                    iconKey = computerKey.CreateSubKey("DefaultIcon");
                }
                else
                {
                    iconKey = RegOpenSubKey(computerKey, "DefaultIcon");
                }
                if (iconKey == null)
                {
                    throw new TelleliaFatalException("Open HKCR\\CLSID\\{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7}\\DefaultIcon failed.");
                }

                // The empty name writes the key's default value.
                iconKey.SetValue("", iconPath);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (iconKey != null)
                    iconKey.Dispose();
                if (computerKey != null)
                    computerKey.Dispose();
                if (clsidAll != null)
                    clsidAll.Dispose();
                if (clsidKey != null)
                    clsidKey.Dispose();
            }

            //HKEY_CURRENT_USER
            RegistryKey curKey = null;
            RegistryKey cukey = null;
            RegistryKey classesKey = null;
            RegistryKey curClsid = null;
            RegistryKey curComputerKey = null;
            RegistryKey curIconKey = null;
            try
            {
                // The second pass writes the same DefaultIcon default value under
                // HKCU\Software\Classes\CLSID. Only this pass decides the result: any failure here
                // returns false, and success returns true.
                curKey = RegOpenCurrentUser();
                cukey = RegOpenSubKey(curKey, "Software");
                if (cukey == null)
                {
                    throw new TelleliaFatalException("Open HKCU\\Software failed.");
                }

                if (!TestHasSubRegKey(cukey, "Classes"))
                {
                    classesKey = cukey.CreateSubKey("Classes");
                }
                else
                {
                    classesKey = RegOpenSubKey(cukey, "Classes");
                }
                if (classesKey == null)
                {
                    throw new TelleliaFatalException("Open HKCU\\Software\\Classes failed.");
                }

                if (!TestHasSubRegKey(classesKey, "CLSID"))
                {
                    curClsid = classesKey.CreateSubKey("CLSID");
                }
                else
                {
                    curClsid = RegOpenSubKey(classesKey, "CLSID");
                }
                if (curClsid == null)
                {
                    throw new TelleliaFatalException("Open HKCU\\Software\\Classes\\CLSID failed.");
                }

                if (!TestHasSubRegKey(curClsid, "{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7}"))
                {
                    curComputerKey = curClsid.CreateSubKey("{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7}");
                }
                else
                {
                    curComputerKey = RegOpenSubKey(curClsid, "{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7}");
                }
                if (curComputerKey == null)
                {
                    throw new TelleliaFatalException("Open HKCU\\Software\\Classes\\CLSID\\{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7} failed.");
                }

                if (!TestHasSubRegKey(curComputerKey, "DefaultIcon"))
                {
                    curIconKey = curComputerKey.CreateSubKey("DefaultIcon");
                }
                else
                {
                    curIconKey = RegOpenSubKey(curComputerKey, "DefaultIcon");
                }
                if (curIconKey == null)
                {
                    throw new TelleliaFatalException("Open HKCU\\Software\\Classes\\CLSID\\{F9BFEF8E-BF3A-4EAF-B124-CD787DF8AED7}\\DefaultIcon failed.");
                }

                curIconKey.SetValue("", iconPath);
            }
            catch (Exception)
            {
                // The finally block below still runs after this return, so the per-user keys are
                // closed.
                return false;
            }
            finally
            {
                if (curIconKey != null)
                    curIconKey.Dispose();
                if (curComputerKey != null)
                    curComputerKey.Dispose();
                if (curClsid != null)
                    curClsid.Dispose();
                if (classesKey != null)
                    classesKey.Dispose();
                if (cukey != null)
                    cukey.Dispose();
                if (curKey != null)
                    curKey.Dispose();
            }

            return true;
        }

        #endregion

        /// <summary>
        /// A null array with count 0 is not an error: it yields false, which UrlEncode turns into a
        /// null result. A null array with any other count throws ArgumentNullException. Offset may
        /// equal the length, but offset + count may not pass it. Example: with length 4, offset 2
        /// and count 3, the sum 5 exceeds 4 and the count check throws.
        /// </summary>
        private static bool ValidateUrlEncodingParameters(byte[] bytes, int offset, int count)
        {
            if (bytes == null && count == 0)
                return false;
            if (bytes == null)
            {
                throw new ArgumentNullException("bytes");
            }
            if (offset < 0 || offset > bytes.Length)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if ((count < 0) || ((offset + count) > bytes.Length))
            {
                throw new ArgumentOutOfRangeException("count");
            }
            return true;
        }

        /// <summary>
        /// 获取操作系统名称
        /// </summary>
        /// <returns></returns>
        public static string GetOsName()
        {
            // Returns the ProductName value under CurrentVersion as text. An empty string means
            // the CurrentVersion key could not be opened.
            string strOSName = string.Empty;

            RegistryKey lmKey = null;
            RegistryKey osKey = null;

            lmKey = RegOpenLocalMachine();
            if (lmKey == null)
            {
                return strOSName;
            }

            osKey = RegOpenSubKey(lmKey, @"Software\Microsoft\Windows NT\CurrentVersion");
            if (osKey == null)
            {
                lmKey.Dispose();
                return strOSName;
            }

            strOSName = osKey.GetValue("ProductName").ToString();

            lmKey.Dispose();
            osKey.Dispose();

            return strOSName;
        }

        /// <summary>
        /// 获取操作系统版本
        /// </summary>
        /// <returns></returns>
        public static string GetOsVersion()
        {
            // The literal "unknow" is the result whenever the CurrentVersion key cannot be opened
            // or has no CSDVersion value; otherwise the stored value is returned as text.
            string strOSVer = "unknow";

            RegistryKey lmKey = null;
            RegistryKey osKey = null;

            lmKey = RegOpenLocalMachine();
            if (lmKey == null)
            {
                return strOSVer;
            }

            osKey = RegOpenSubKey(lmKey, @"Software\Microsoft\Windows NT\CurrentVersion");
            if (osKey == null)
            {
                lmKey.Dispose();
                return strOSVer;
            }
            object valObj = osKey.GetValue("CSDVersion");
            if (valObj == null)
            {
                lmKey.Dispose();
                osKey.Dispose();

                return strOSVer;
            }

            strOSVer = valObj.ToString();

            lmKey.Dispose();
            osKey.Dispose();

            return strOSVer;
        }

        /// <summary>
        /// Accepts ASCII letters, digits and the seven marks ( ) * - . ! _ and rejects every other
        /// char, including '~', '/' and anything above 0x7F. A space is rejected too, which is why
        /// UrlEncode tests for it separately.
        /// </summary>
        private static bool IsUrlSafeChar(char ch)
        {
            if ((((ch >= 'a') && (ch <= 'z')) || ((ch >= 'A') && (ch <= 'Z'))) || ((ch >= '0') && (ch <= '9')))
            {
                return true;
            }
            switch (ch)
            {
                case '(':
                case ')':
                case '*':
                case '-':
                case '.':
                case '!':
                case '_':
                    {
                        return true;
                    }
            }
            return false;
        }

        /// <summary>
        /// Takes a nibble in the range 0 to 15, so 11 maps to 'b'; output hex is always lowercase.
        /// </summary>
        private static char IntToHex(int n)
        {
            if (n <= 9)
                return (char)(n + '0');
            return (char)((n - 10) + 'a');
        }

        /// <summary>
        /// Encodes count bytes starting at offset and treats each byte as one char, so a multi-byte
        /// UTF-8 sequence is encoded one byte at a time.
        /// </summary>
        private static byte[] UrlEncode(byte[] bytes, int offset, int count)
        {
            if (!ValidateUrlEncodingParameters(bytes, offset, count))
            {
                return null;
            }

            int spaceCount = 0;
            int unsafeCount = 0;
            // The first pass counts spaces and rejected bytes so that the output can be sized
            // exactly before anything is written.
            for (int i = 0; i < count; i++)
            {
                // Bytes 0x80 to 0xFF become chars U+0080 to U+00FF, none of which IsUrlSafeChar
                // accepts, so every byte of a non-ASCII character is percent-encoded.
                char ch = (char)bytes[offset + i];
                if (ch == ' ')
                {
                    spaceCount++;
                }
                else if (!IsUrlSafeChar(ch))
                {
                    unsafeCount++;
                }
            }
            if ((spaceCount == 0) && (unsafeCount == 0))
            {
                // When nothing needs encoding, the array passed in is returned as it is, not a
                // copy of it.
                return bytes;
            }
            // Each rejected byte grows from one byte to three, '%' plus two hex digits, while a
            // space stays one byte as '+'. Example: "a b/" is 4 bytes with one space and one
            // rejected byte, so the buffer holds 4 + 2 = 6 bytes and ends up as "a+b%2f".
            byte[] buffer = new byte[count + (unsafeCount * 2)];
            int pos = 0;
            for (int j = 0; j < count; j++)
            {
                byte value = bytes[offset + j];
                char ch = (char)value;
                if (IsUrlSafeChar(ch))
                {
                    buffer[pos++] = value;
                }
                else if (ch == ' ')
                {
                    // A space is encoded as '+', form-encoding style, not as "%20".
                    buffer[pos++] = (byte)'+';
                }
                else
                {
                    // '%' is followed by two lowercase hex digits of the byte, high nibble first.
                    // Example: 0xE4 becomes "%e4".
                    buffer[pos++] = (byte)'%';
                    buffer[pos++] = (byte)IntToHex((value >> 4) & 15);
                    buffer[pos++] = (byte)IntToHex(value & 15);
                }
            }
            return buffer;
        }

        /// <summary>
        /// url编码转换
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string UrlEncode(string url)
        {
            // The text is turned into UTF-8 first. Example: "é" gives the bytes C3 A9 and the
            // result "%c3%a9". A null url throws from GetBytes, while an empty one passes
            // validation with count 0 and comes back as an empty string.
            byte[] rawBytes = Encoding.UTF8.GetBytes(url);
            byte[] codeBytes = UrlEncode(rawBytes, 0, rawBytes.Length);
            // Every output byte is an ASCII letter, digit, accepted mark, '+' or '%', so decoding
            // as ASCII loses nothing.
            return Encoding.ASCII.GetString(codeBytes);
        }

        /// <summary>
        /// 去除重复的字符串
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public static List<string> RemoveDuplicateStringFromList(String[] list)
        {
            // The array must hold at least one entry, because the first entry is kept without any
            // check. Every entry that takes part in a comparison must be at least four characters
            // long, or Substring throws.
            List<string> retList = new List<string>();
            string data = null;
            int length = list.Length;

            retList.Add(list[0]);
            for (int i = 1; i < length;i++ )
            {
                data = list[i];
                // The last four characters are dropped and the rest is upper-cased before
                // comparing, so entries that differ only in those characters or in case count as
                // the same.
                data = data.Substring(0, data.Length - 4);
                data = data.ToUpper();
                bool duplicated = false;
                foreach (string v in retList)
                {
                    string tmp = v.Substring(0, v.Length - 4);
                    tmp = tmp.ToUpper();
                    // Containment in either direction counts as a duplicate, not only equality.
                    // Example: with "abc.inf" kept, "ABCD.inf" is dropped because "ABCD" contains
                    // "ABC", and "ab.sys" is dropped because "ABC" contains "AB". The earlier
                    // entry always wins, so input order decides which of two similar names
                    // survives.
                    if (tmp.Contains(data) || data.Contains(tmp))
                    {
                        duplicated = true;
                        break;
                    }
                }
                if (!duplicated)
                {
                    // The original string is what gets kept, with its last four characters and its
                    // case unchanged.
                    retList.Add(list[i]);
                }
            }
            return retList;
        }

    }
}
