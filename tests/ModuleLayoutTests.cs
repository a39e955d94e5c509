using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using DragonNet.HeaderManager;
using SeqEdit;
using Xunit;

namespace SeqEdit.Tests
{
    public class ModuleLayoutTests
    {
        // The module panels keep their column widths across a save and load (binary serialization).
        [Fact]
        public void CommonCLayoutKeepsItsWidthsAcrossSaveAndLoad()
        {
            var loaded = SaveAndLoad(new CommonCModuleLayout(11, 22, 33, 44, 55, 66, 77));
            Assert.Equal(new[] { 11, 22, 33, 44, 55, 66, 77 },
                new[] { loaded.NameColumnWidth, loaded.DescriptionColumnWidth, loaded.LogColumnWidth, loaded.ValueExpressionColumnWidth,
                        loaded.PropertyNameColumnWidth, loaded.PropertyValueColumnWidth, loaded.DetailsPanelWidth });
        }

        static T SaveAndLoad<T>(T layout)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, layout);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        static ColumnCollection Columns(Type ids, params int[] widths)
        {
            var columns = new ColumnCollection();
            int[] values = Enum.GetValues(ids).Cast<int>().ToArray();
            for (int i = 0; i < widths.Length; i++)
                columns.Add(new Column(Enum.GetName(ids, values[i]), widths[i], 0, true, values[i]));
            return columns;
        }

        // The sequence call panel's parameter columns: the widths taken from the columns survive a save and load.
        [Fact]
        public void SequenceLayoutKeepsItsWidthsAcrossSaveAndLoad()
        {
            // Ids Name, Type, Default, Value, Pass, DefaultValue, Log, Comment.
            var layout = SaveAndLoad(new SequenceModuleLayout(Columns(typeof(SequenceModuleLayout).Assembly.GetType("SeqEdit.StepSequenceModuleSettingsCtrl+ColumnId"), 101, 102, 103, 104, 105, 106, 107, 108)));
            Assert.Equal(new[] { 101, 102, 103, 107, 104, 105, 108 },
                new[] { layout.mNameColumnWidth, layout.mTypeColumnWidth, layout.mDefaultColumnWidth, layout.mLogColumnWidth,
                        layout.mValueColumnWidth, layout.mHowPassedColumnWidth, layout.mCommentColumnWidth });
        }

        // The ActiveX panel's parameter columns: widths read from the columns, saved and loaded, set back on new columns.
        [Fact]
        public void ActiveXLayoutKeepsItsWidthsAcrossSaveAndLoad()
        {
            Type ids = typeof(ActiveXModuleLayout).Assembly.GetType("SeqEdit.StepActiveXModuleSettingsCtrl+ColumnId");
            var layout = SaveAndLoad(new ActiveXModuleLayout(Columns(ids, 61, 62, 63, 64, 65, 66)));
            ColumnCollection columns = Columns(ids, 1, 1, 1, 1, 1, 1);
            layout.SetLayout(columns);
            Assert.Equal(new[] { 61, 62, 63, 64, 65, 66 }, columns.Select(c => c.Width).ToArray());
        }
    }
}
