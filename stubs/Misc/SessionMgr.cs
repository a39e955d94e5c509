// Stand-in for the instrument session manager (switch, route and route group names); the names are the ones a test or setup defines.
using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.SessionMgr.Interop
{
    public interface IInstrSessionMgr
    {
        Array GetNames(string categoryPrefix, GetNamesOptions options, string switchName);
    }

    public class InstrSessionMgr : IInstrSessionMgr
    {
        private static readonly Dictionary<string, List<string>> sNames = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

        private static string Key(string categoryPrefix, GetNamesOptions options, string switchName)
        {
            return (categoryPrefix ?? "") + "|" + (int)options + "|" + (options == GetNamesOptions.GetNamesOption_SwitchNames ? "" : switchName ?? "");
        }

        // Registers names of a category: switch names (switchName ignored), or the routes or route groups of one switch.
        public static void DefineNames(string categoryPrefix, GetNamesOptions options, string switchName, params string[] names)
        {
            lock (sNames)
            {
                List<string> list;
                string key = Key(categoryPrefix, options, switchName);
                if (!sNames.TryGetValue(key, out list))
                    sNames[key] = list = new List<string>();
                list.AddRange(names);
            }
        }

        public static void ClearNames()
        {
            lock (sNames)
                sNames.Clear();
        }

        public Array GetNames(string categoryPrefix, GetNamesOptions options, string switchName)
        {
            lock (sNames)
            {
                List<string> list;
                return sNames.TryGetValue(Key(categoryPrefix, options, switchName), out list) ? list.ToArray() : new string[0];
            }
        }
    }
}
