// Stand-in for the variables view's event arguments, cached flags and location details.
using System;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    // Asks whether (or announces that) the file that holds the edited objects may be edited.
    public class EditingFileEventArgs : EventArgs
    {
        public EditingFileEventArgs(VariablesViewData data, EditKinds editKind, PropertyObject[] editedObjects)
            : this(data?.File, editKind, editedObjects)
        {
            Data = data;
        }

        public EditingFileEventArgs(PropertyObjectFile file, EditKinds editKind, PropertyObject[] editedObjects)
        {
            File = file;
            EditKind = editKind;
            EditedObjects = editedObjects ?? new PropertyObject[0];
            AllowEdit = true;
        }

        public VariablesViewData Data { get; }
        public PropertyObjectFile File { get; }
        public EditKinds EditKind { get; }
        public PropertyObject[] EditedObjects { get; }
        public bool AllowEdit { get; set; }
    }

    public class FileEditedEventArgs : EventArgs
    {
        public FileEditedEventArgs(bool valuesOnly, VariablesViewData data, EditKinds editKind, PropertyObject[] editedObjects)
            : this(valuesOnly, data?.File, editKind, editedObjects)
        {
            Data = data;
        }

        public FileEditedEventArgs(bool valuesOnly, PropertyObjectFile file, EditKinds editKind, PropertyObject[] editedObjects)
        {
            ValuesOnly = valuesOnly;
            File = file;
            EditKind = editKind;
            EditedObjects = editedObjects ?? new PropertyObject[0];
        }

        public bool ValuesOnly { get; }
        public VariablesViewData Data { get; }
        public PropertyObjectFile File { get; }
        public EditKinds EditKind { get; }
        public PropertyObject[] EditedObjects { get; }
    }

    public delegate void EditingFileEventHandler(EditingFileEventArgs e);

    // Where in the view a location points (attached to Locations.UserData).
    public class VariablesViewLocationDetails
    {
        public int Column { get; set; }
    }

    // The details gathered for the locations of several inserted objects.
    public class VariablesViewLocationsDetails
    {
        readonly System.Collections.Generic.List<VariablesViewLocationDetails> mDetails = new System.Collections.Generic.List<VariablesViewLocationDetails>();

        public System.Collections.Generic.List<VariablesViewLocationDetails> Details
        {
            get { return mDetails; }
        }
    }
}
