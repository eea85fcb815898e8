// Replacement for the host library PWUtil5 (it can't be had): registry, GUID and debug trace helpers.
using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace PWUtil5
{
    /// <summary>
    /// Reads settings from the registry.
    /// </summary>
    public static class clsRegistry
    {
        /// <summary>
        /// Reads the value below key\subKey\id; the default when a key or the value is missing.
        /// </summary>
        public static object GetRegValue(RegistryKey key, string subKey, string id, string valueName, object defaultValue)
        {
            if (key == null)
            {
                return defaultValue;
            }
            using (RegistryKey idKey = key.OpenSubKey(subKey + @"\" + id))
            {
                return (idKey == null) ? defaultValue : idKey.GetValue(valueName, defaultValue);
            }
        }
    }

    /// <summary>
    /// Makes identifiers.
    /// </summary>
    public static class clsGuid
    {
        /// <summary>
        /// A new GUID as text, in braces when braces is true.
        /// </summary>
        public static string GetGuid(bool braces)
        {
            return Guid.NewGuid().ToString(braces ? "B" : "D");
        }
    }

    /// <summary>
    /// Writes to the debug trace.
    /// </summary>
    public static class PWDebug
    {
        /// <summary>
        /// Traces the entry into the calling method.
        /// </summary>
        public static void TraceIn()
        {
            Trace.WriteLine("-> " + new StackFrame(1).GetMethod().Name);
        }

        /// <summary>
        /// Traces the exit from the calling method.
        /// </summary>
        public static void TraceOut()
        {
            Trace.WriteLine("<- " + new StackFrame(1).GetMethod().Name);
        }

        /// <summary>
        /// Traces a text at the given level.
        /// </summary>
        public static void ShowData(object sender, int level, string text)
        {
            Trace.WriteLine(text, "Level " + level);
        }

        /// <summary>
        /// Traces a text at the given level.
        /// </summary>
        public static void ShowData(int level, string text)
        {
            ShowData(null, level, text);
        }
    }
}
