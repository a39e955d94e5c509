// Stand-in for the UI controls' support helpers: the clipboard format property objects are copied in.
using System.IO;
using System.Text;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSDotNetUIControls.Support
{
    public static class VariablesClipboard
    {
        public const string FormatName = "SeqEditor Variable Binary";

        public static bool HasObjects(IDataObject dataObject)
        {
            return dataObject != null && dataObject.GetDataPresent(DataFormats.GetFormat(FormatName).Name);
        }

        // Puts the objects, serialized by the engine as UTF-16 text, on the data object.
        public static void SetObjects(DataObject dataObject, PropertyObject[] objects, Engine engine)
        {
            string serialized = engine.SerializeObjects(objects, 1);
            dataObject.SetData(DataFormats.GetFormat(FormatName).Name, false, new MemoryStream(new UnicodeEncoding().GetBytes(serialized)));
        }

        public static PropertyObject[] GetObjects(IDataObject dataObject, Engine engine)
        {
            var stream = dataObject?.GetData(DataFormats.GetFormat(FormatName).Name) as MemoryStream;
            if (stream == null || engine == null)
                return new PropertyObject[0];
            TypeUsageList typesUsed;
            return engine.UnserializeObjectsAndTypes(new UnicodeEncoding().GetString(stream.ToArray()), out typesUsed, 0,
                TypeConflictHandlerTypes.TypeConflictHandlerTypes_Skip);
        }
    }
}
