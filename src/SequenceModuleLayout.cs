using DragonNet.HeaderManager;
using System;
using System.Runtime.Serialization;

namespace SeqEdit
{
    /// <summary>
    /// Serialized by field; the defaults set while deserializing remain for any width the stored
    /// data does not carry.
    /// </summary>
    [Serializable]
    public class SequenceModuleLayout
    {
        //	Data members.
        public int mNameColumnWidth;
        public int mTypeColumnWidth;
        public int mDefaultColumnWidth;
        public int mLogColumnWidth;
        public int mValueColumnWidth;
        public int mHowPassedColumnWidth;
        public int mCommentColumnWidth;

        //	Initialize the layout following a deserialization operation.
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Runs before stored values are applied, so widths missing from the stream keep these
            // defaults instead of zero.
            SetDefaultValues();
        }

        //	Set default values.
        private void SetDefaultValues()
        {
            // Defaults in pixels; the total across all seven columns is 1044.
            mNameColumnWidth = 146;
            mTypeColumnWidth = 143;
            mDefaultColumnWidth = 53;
            mLogColumnWidth = 45;
            mValueColumnWidth = 224;
            mHowPassedColumnWidth = 143;
            mCommentColumnWidth = 290;
        }

        //This constructor is used when serializing.
        public SequenceModuleLayout(ColumnCollection columns)
        {
            //Initialize the column widths from the widths of the columns in the sequence
            //module settings.
            mNameColumnWidth = columns.GetColumnById(StepSequenceModuleSettingsCtrl.ColumnId.Name).Width;
            // Fields are filled by column id, so the assignment order here does not need to match
            // the field order.
            mTypeColumnWidth = columns.GetColumnById(StepSequenceModuleSettingsCtrl.ColumnId.Type).Width;
            mLogColumnWidth = columns.GetColumnById(StepSequenceModuleSettingsCtrl.ColumnId.Log).Width;
            mDefaultColumnWidth = columns.GetColumnById(StepSequenceModuleSettingsCtrl.ColumnId.Default).Width;
            mValueColumnWidth = columns.GetColumnById(StepSequenceModuleSettingsCtrl.ColumnId.Value).Width;
            mHowPassedColumnWidth = columns.GetColumnById(StepSequenceModuleSettingsCtrl.ColumnId.Pass).Width;
            mCommentColumnWidth = columns.GetColumnById(StepSequenceModuleSettingsCtrl.ColumnId.Comment).Width;
        }

        //This constructor creates a layout with the default column widths.

        public SequenceModuleLayout()
        {
            // Gives the same widths a new layout would get after deserializing a stream that
            // carries no widths.
            SetDefaultValues();
        }
    }
}
