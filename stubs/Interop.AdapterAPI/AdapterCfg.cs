// Stand-in for the adapters' configuration helper: string lists (such as most-recently-used lists) kept in the
// engine's configuration file.
using System;
using System.Collections.Generic;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.Interop.AdapterAPI
{
    public class AdapterCfg
    {
        private readonly PropertyObjectFile mConfigFile;

        public AdapterCfg(PropertyObjectFile configFile)
        {
            mConfigFile = configFile;
        }

        private PropertyObject Data => mConfigFile?.Data;

        public string[] GetStringArray(string lookupString)
        {
            PropertyObject data = Data;
            if (data == null || !data.Exists(lookupString, 0)) return new string[0];
            PropertyObject arr = data.GetPropertyObject(lookupString, 0);
            var list = new string[arr.GetNumElements()];
            for (int i = 0; i < list.Length; i++) list[i] = arr.GetValStringByOffset(i, 0);
            return list;
        }

        // Puts the string first (or last), removing an earlier copy, and keeps at most maxSize entries.
        public void InsertStringIntoArray(string lookupString, string value, bool insertAtFront, int maxSize)
        {
            PropertyObject data = Data;
            if (data == null) return;
            var list = new List<string>(GetStringArray(lookupString));
            list.RemoveAll(s => string.Equals(s, value, StringComparison.OrdinalIgnoreCase));
            if (insertAtFront) list.Insert(0, value); else list.Add(value);
            if (maxSize > 0 && list.Count > maxSize) list.RemoveRange(maxSize, list.Count - maxSize);
            if (!data.Exists(lookupString, 0))
            {
                data.NewSubProperty(lookupString, PropertyValueTypes.String, true, "", 0);
            }
            PropertyObject arr = data.GetPropertyObject(lookupString, 0);
            arr.SetNumElements(list.Count, 0);
            for (int i = 0; i < list.Count; i++) arr.SetValStringByOffset(i, 0, list[i]);
            mConfigFile.IncChangeCount();
        }
    }
}
