/*
 * Type column for the types view whose cell is editable only on rows that are not the group's root
 * object and are both editable and deletable.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using DragonNet;

namespace SeqEdit
{
	internal class TypesTypeColumn : TypeColumn
	{
		public TypesTypeColumn(string name, int width, bool inPlaceEditable, int index)
            : base(name, width, inPlaceEditable, index)
		{
		}

        public override bool IsEditable(VariablesViewData data)
        {
            return data != data.GetRootObjectInGroup() && (data.IsEditable && data.IsDeletable);
        }
	}
}
