using Microsoft.Win32;

namespace Elvidor.Util.Tests
{
    /// <summary>
    /// Under Mono a key handle goes stale once the library closes another handle of the same key
    /// or its hive, so every write and read here opens and closes a handle of its own.
    /// </summary>
    internal static class TestRegistry
    {
        private static RegistryKey Hive(RegistryHive hive)
        {
            return RegistryKey.OpenBaseKey(hive, RegistryView.Default);
        }

        public static void Create(RegistryHive hive, string path)
        {
            Hive(hive).CreateSubKey(path).Dispose();
        }

        public static void Set(RegistryHive hive, string path, string name, object value, RegistryValueKind kind)
        {
            using (RegistryKey key = Hive(hive).CreateSubKey(path))
            {
                key.SetValue(name, value, kind);
            }
        }

        public static object Get(RegistryHive hive, string path, string name)
        {
            using (RegistryKey key = Hive(hive).OpenSubKey(path))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        public static void DeleteValue(RegistryHive hive, string path, string name)
        {
            using (RegistryKey key = Hive(hive).OpenSubKey(path, true))
            {
                if (key != null)
                {
                    key.DeleteValue(name, false);
                }
            }
        }

        public static void Delete(RegistryHive hive, string path)
        {
            Hive(hive).DeleteSubKeyTree(path, false);
        }
    }
}
