/*
 * Comment column for the types view. Committing an edit first asks the view for permission, then
 * writes the text to the property's comment, tells the main form the group's root type changed,
 * and reports the edit. It returns true whether or not permission was granted.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using DragonNet;

namespace SeqEdit
{
	internal class TypesCommentColumn : CommentColumn
	{
        public TypesCommentColumn(string name, int width, bool inPlaceEditable, int index) :
            base(name, width, inPlaceEditable, index)
		{
		}
		public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
		{
            PropertyObject[] propObjs = new PropertyObject[1] { data.PropertyObject };
            if (data.VariablesViewControl.OnEditingFile(new EditingFileEventArgs(
                data, EditKinds.typeComment, propObjs)))
            {
                data.PropertyObject.Comment = str;

                // Must do this so the main tree reflects the change
                MainForm.GetMainForm().NotifyTypeChanged(
                    data.GetRootObjectInGroup().PropertyObject.GetPropertyObject("", 0));

                ((TypesView)data.VariablesViewControl).ExcludeFromRefreshing = true;
                // ExcludeFromRefreshing is switched on just before this notification and off right
                // after, so only this call runs with it set.
                data.VariablesViewControl.OnFileEdited(new FileEditedEventArgs(true,
                    data, EditKinds.typeComment, propObjs));
                ((TypesView)data.VariablesViewControl).ExcludeFromRefreshing = false;
            }
            return true;
        }
	}
}
