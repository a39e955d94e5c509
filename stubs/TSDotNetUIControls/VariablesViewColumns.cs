// Stand-in for the variables view's columns (name, value, type, comment, execution columns): each shows one aspect of a row.
using System;
using System.Collections.Generic;
using DragonNet;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetTypeControls;

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    public class VariablesViewColumn : DragonNet.HeaderManager.Column
    {
        public VariablesViewColumn(string name, int width, bool inPlaceEditable, int index)
            : base(name, width, 0, inPlaceEditable, index)
        {
            ColumnName = name;
            ColumnIndex = index;
            InPlaceEditable = inPlaceEditable;
        }

        public string ColumnName { get; }
        public int ColumnIndex { get; }
        public bool InPlaceEditable { get; }

        // The view the column belongs to (set when the view is built).
        public VariablesViewNet VariablesView { get; internal set; }

        protected Engine Engine
        {
            get { return VariablesView?.Engine; }
        }

        public virtual InputWindowType GetInputWindow(VariablesViewData data)
        {
            return (InPlaceEditable && !data.IsInsertionLine && IsEditable(data)) ? InputWindowType.IWT_Text : InputWindowType.IWT_NONE;
        }

        public virtual bool IsEditable(VariablesViewData data)
        {
            return InPlaceEditable && data.IsEditable;
        }

        public virtual bool IsEnabled(VariablesViewData data, TIWEnabledAttributes args)
        {
            return data.VariablesViewControl == null || data.VariablesViewControl.Enabled;
        }

        public virtual InputWindow CreateInputWindow(VariablesViewData data, TIWCreate createStruct)
        {
            switch (GetInputWindow(data))
            {
                case InputWindowType.IWT_CheckBox:
                    return new CheckBoxInputWindow(createStruct);
                case InputWindowType.IWT_ItemComboBox:
                    object value = GetObjectValue(data, new TIWValueArgs(createStruct));
                    return CreateDropDownInputWindow(value is int ? (int)value : 0, data, createStruct);
                default:
                    return new TextInputWindow(createStruct, new TIWEditorArgs(true, false));
            }
        }

        // A drop-down holding the choices of the row's value: the enumerators of an enum, or False/True.
        protected InputWindow CreateDropDownInputWindow(int currentValue, VariablesViewData data, TIWCreate createStruct)
        {
            var pairs = new List<ValuePair>();
            PropertyObject po = data.PropertyObject;
            if (po != null && data.PropertyValueType == PropertyValueTypes.Enum)
            {
                string[] names = EnumeratorNames(po);
                for (int i = 0; i < names.Length; i++)
                    pairs.Add(new ValuePair(names[i], i));
            }
            else
            {
                pairs.Add(new ValuePair("False", 0));
                pairs.Add(new ValuePair("True", 1));
            }
            return new DropDownComboBoxInputWindow(createStruct, new TIWDropListArgs(pairs.ToArray()));
        }

        internal static string[] EnumeratorNames(PropertyObject po)
        {
            PropertyObject enumerators = po.Enumerators;
            var names = new string[enumerators.GetNumElements()];
            for (int i = 0; i < names.Length; i++)
                names[i] = enumerators.GetValStringByOffset(i, 0);
            return names;
        }

        public virtual void InputWindowEvent(VariablesViewData data, TIWEvent iwEvent)
        {
        }

        public virtual string GetStringValue(VariablesViewData data, TIWValueArgs args)
        {
            return "";
        }

        public virtual bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
        {
            return false;
        }

        public virtual long GetNumericValue(VariablesViewData data, TIWValueArgs args)
        {
            long value;
            return long.TryParse(GetStringValue(data, args), out value) ? value : 0L;
        }

        public virtual bool SetNumericValue(VariablesViewData data, long dwValue, TIWValueArgs args)
        {
            return SetStringValue(data, dwValue.ToString(), args);
        }

        public virtual object GetObjectValue(VariablesViewData data, TIWValueArgs args)
        {
            return GetStringValue(data, args);
        }

        public virtual bool SetObjectValue(VariablesViewData data, object itemData, TIWValueArgs args)
        {
            return SetStringValue(data, Convert.ToString(itemData), args);
        }

        public virtual void GetImages(VariablesViewData data, TIWImageArgs args)
        {
        }

        public virtual void GetTextAttributes(VariablesViewData data, TIWTextAttributes textAttr)
        {
        }

        public virtual int GetGroupImage(VariablesViewData data)
        {
            return -1;
        }

        // The text rows are sorted by in this column.
        public virtual string GetSortString(PropertyObject obj)
        {
            return obj == null ? "" : obj.Name;
        }

        // Runs an edit of the row's object through the view's editing/edited events.
        protected bool EditObject(VariablesViewData data, EditKinds kind, bool valuesOnly, Action edit)
        {
            PropertyObject[] objects = { data.PropertyObject };
            VariablesViewNet view = data.VariablesViewControl;
            if (view != null && !view.OnEditingFile(new EditingFileEventArgs(data, kind, objects)))
                return false;
            // The edit is one undo item of the file.
            var undo = new VariablesViewNet.VariablesViewUndoItemCreator(kind, data.File, ColumnName, view?.Engine, view != null && view.SupportUndo);
            undo.BeginEdit(data.PropertyObject);
            try
            {
                edit();
            }
            catch (Exception e)
            {
                undo.EndEdit();
                view?.ShowError(e);
                return false;
            }
            undo.EndEdit();
            view?.OnFileEdited(new FileEditedEventArgs(valuesOnly, data, kind, objects));
            if (undo.HaveEditsBeenMade)
                undo.CreateAndPostUndoItem(0, data.ApplicationSite, data.LocationDetails);
            data.RefreshParentIfSortingThisColumn(this);
            return true;
        }
    }

    public class NameColumn : VariablesViewColumn
    {
        protected bool mAllowEditEnumerators;
        readonly Engine mEngine;

        public NameColumn(Engine engine, string name, int width, bool inPlaceEditable, int index)
            : base(name, width, inPlaceEditable, index)
        {
            mEngine = engine;
        }

        public override bool IsEditable(VariablesViewData data)
        {
            return base.IsEditable(data) && data.IsRenameable;
        }

        public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
        {
            if (data.IsInsertionLine)
            {
                object found;
                return mEngine != null ? mEngine.GetResourceString("VARIABLES_VIEW_CONTROL", "EMPTY_LINE_TEXT", "", out found) : "";
            }
            if (data.IsArrayElement)
            {
                // Named elements (such as template categories) show their name, others their index.
                if (!string.IsNullOrEmpty(data.PropertyObject?.Name))
                    return data.PropertyObject.Name;
                VariablesViewData parent = data.GetParentData() as VariablesViewData;
                return parent?.PropertyObject != null ? parent.PropertyObject.GetArrayIndex("", 0, data.Index) : "[" + data.Index + "]";
            }
            return data.PropertyObject?.Name ?? "";
        }

        public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
        {
            if (data.PropertyObject == null || !data.IsRenameable || str == data.PropertyObject.Name)
                return false;
            bool valid;
            data.PropertyObject.ValidateNewName(str, false, out valid);
            if (!valid)
                return false;
            return EditObject(data, EditKinds.EditKinds_Name, false, () => data.PropertyObject.Name = str);
        }

        public override string GetSortString(PropertyObject obj)
        {
            return obj == null ? "" : obj.Name;
        }
    }

    public class ValueColumn : VariablesViewColumn
    {
        public ValueColumn(string name, int width, bool inPlaceEditable, int index)
            : base(name, width, inPlaceEditable, index)
        {
        }

        public override InputWindowType GetInputWindow(VariablesViewData data)
        {
            if (data.IsInsertionLine || data.PropertyObject == null || !IsEditable(data))
                return InputWindowType.IWT_NONE;
            switch (data.PropertyValueType)
            {
                case PropertyValueTypes.Boolean:
                case PropertyValueTypes.Enum:
                    return InputWindowType.IWT_ItemComboBox;
                case PropertyValueTypes.Number:
                case PropertyValueTypes.String:
                    return InputWindowType.IWT_Text;
                default:
                    return InputWindowType.IWT_NONE;
            }
        }

        public override bool IsEditable(VariablesViewData data)
        {
            return base.IsEditable(data) && !data.IsObject && !data.IsArray;
        }

        public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
        {
            return data.IsInsertionLine ? "" : DisplayValue(data.PropertyObject);
        }

        internal static string DisplayValue(PropertyObject po)
        {
            return TypeDisplay.GetValueDisplayString(po);
        }

        public override object GetObjectValue(VariablesViewData data, TIWValueArgs args)
        {
            PropertyObject po = data.PropertyObject;
            if (po == null)
                return null;
            if (data.PropertyValueType == PropertyValueTypes.Boolean)
                return po.GetValBoolean("", 0) ? 1 : 0;
            if (data.PropertyValueType == PropertyValueTypes.Enum)
                return Array.IndexOf(EnumeratorNames(po), po.GetValString("", 0));
            return GetStringValue(data, args);
        }

        public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
        {
            return data.PropertyObject != null &&
                EditObject(data, EditKinds.EditKind_ModifyValue, true, () => data.PropertyObject.SetValString("", 0, str));
        }

        public override bool SetObjectValue(VariablesViewData data, object itemData, TIWValueArgs args)
        {
            PropertyObject po = data.PropertyObject;
            if (po == null)
                return false;
            if (data.PropertyValueType == PropertyValueTypes.Boolean)
                return EditObject(data, EditKinds.EditKind_ModifyValue, true, () => po.SetValBoolean("", 0, Convert.ToInt32(itemData) != 0));
            string[] names = data.PropertyValueType == PropertyValueTypes.Enum ? EnumeratorNames(po) : new string[0];
            if (itemData is int && (int)itemData >= 0 && (int)itemData < names.Length)
                return EditObject(data, EditKinds.EditKind_ModifyValue, true, () => po.SetValString("", 0, names[(int)itemData]));
            return SetStringValue(data, Convert.ToString(itemData), args);
        }

        public override string GetSortString(PropertyObject obj)
        {
            return DisplayValue(obj);
        }
    }

    public class TypeColumn : VariablesViewColumn
    {
        public TypeColumn(string name, int width, bool inPlaceEditable, int index)
            : base(name, width, inPlaceEditable, index)
        {
        }

        public override InputWindowType GetInputWindow(VariablesViewData data)
        {
            return InputWindowType.IWT_NONE;
        }

        public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
        {
            return data.IsInsertionLine ? "" : DisplayType(data.PropertyObject);
        }

        internal static string DisplayType(PropertyObject po)
        {
            return TypeDisplay.GetTypeDisplayString(po);
        }

        public override string GetSortString(PropertyObject obj)
        {
            return DisplayType(obj);
        }
    }

    public class CommentColumn : VariablesViewColumn
    {
        public CommentColumn(string name, int width, bool inPlaceEditable, int index)
            : base(name, width, inPlaceEditable, index)
        {
        }

        public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
        {
            return data.IsInsertionLine || data.PropertyObject == null ? "" : data.PropertyObject.Comment;
        }

        public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
        {
            return data.PropertyObject != null &&
                EditObject(data, EditKinds.EditKinds_Descriptions, true, () => data.PropertyObject.Comment = str);
        }

        public override string GetSortString(PropertyObject obj)
        {
            return obj == null ? "" : obj.Comment;
        }
    }

    // The name column of an execution's variables.
    public class ExecutionNameColumn : NameColumn
    {
        public ExecutionNameColumn(Engine engine, string name, int width, bool inPlaceEditable, int index)
            : base(engine, name, width, inPlaceEditable, index)
        {
        }
    }

    // The value column of an execution's variables.
    public class ExecutionValueColumn : ValueColumn
    {
        public ExecutionValueColumn(string name, int width, bool inPlaceEditable, int index)
            : base(name, width, inPlaceEditable, index)
        {
        }
    }

    public class ExecutionTypeColumn : TypeColumn
    {
        public ExecutionTypeColumn(string name, int width, bool inPlaceEditable, int index)
            : base(name, width, inPlaceEditable, index)
        {
        }
    }
}
