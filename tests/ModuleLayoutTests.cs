using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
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
            var layout = new CommonCModuleLayout(11, 22, 33, 44, 55, 66, 77);
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, layout);
                stream.Position = 0;
                var loaded = (CommonCModuleLayout)formatter.Deserialize(stream);
                Assert.Equal(new[] { 11, 22, 33, 44, 55, 66, 77 },
                    new[] { loaded.NameColumnWidth, loaded.DescriptionColumnWidth, loaded.LogColumnWidth, loaded.ValueExpressionColumnWidth,
                            loaded.PropertyNameColumnWidth, loaded.PropertyValueColumnWidth, loaded.DetailsPanelWidth });
            }
        }
    }
}
