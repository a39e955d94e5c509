/*
 * Stores seven integer widths: the module parameter grid's columns and a details panel. The type
 * is marked Serializable so a layout can be saved and restored. The parameterless constructor and
 * the deserializing callback apply the same defaults, so new and restored objects start alike. The
 * seven-argument constructor instead sets every width directly. The properties pass values
 * straight through to the fields with no range checks.
 */
using System;

namespace SeqEdit
{
    /// <summary>
    /// This type defines an object for storing the column widths for the module
    /// parameter grid and any additional layout settings for the CVI settings panel.
    /// </summary>
    [Serializable]
    public class CommonCModuleLayout
    {
        /// <summary>
        /// Serialization reads and writes these private fields by name, so renaming one stops
        /// previously saved layouts from restoring that width.
        /// </summary>
        private int mNameColumnWidth;
        private int mDescriptionColumnWidth;
        private int mLogColumnWidth;
        private int mValueExpressionColumnWidth;
        private int mPropertyNameColumnWidth;
        private int mPropertyValueColumnWidth;
        private int mDetailsPanelWidth;

        /// <summary>
        /// Assigns through the properties, so zero or negative widths are kept exactly as given.
        /// </summary>
        public CommonCModuleLayout( int nameColumnWidth, int descriptionColumnWidth, int logColumnWidth,
            int valueExpressionColumnWidth, int propertyNameColumnWidth, int propertyValueColumnWidth, int detailsPanelWidth )
        {
            this.NameColumnWidth = nameColumnWidth;
            this.DescriptionColumnWidth = descriptionColumnWidth;
            this.LogColumnWidth = logColumnWidth;
            this.ValueExpressionColumnWidth = valueExpressionColumnWidth;
            this.PropertyNameColumnWidth = propertyNameColumnWidth;
            this.PropertyValueColumnWidth = propertyValueColumnWidth;
            this.DetailsPanelWidth = detailsPanelWidth;
        }

        public CommonCModuleLayout()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// Runs before the stored field values are assigned, so any width not supplied by the
        /// stream keeps its default instead of zero.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing]
        private void OnDeserializing(System.Runtime.Serialization.StreamingContext context)
        {
            this.SetDefaultValues();
        }

        /// <summary>
        /// Shared by the parameterless constructor and OnDeserializing, so changing a value here
        /// changes the defaults for both new and deserialized layouts.
        /// </summary>
        private void SetDefaultValues()
        {
            this.NameColumnWidth = 160;
            this.DescriptionColumnWidth = 100;
            this.LogColumnWidth = 45;
            this.ValueExpressionColumnWidth = 170;
            this.PropertyNameColumnWidth = 100;
            this.PropertyValueColumnWidth = 180;
            this.DetailsPanelWidth = 330;
        }

        public int NameColumnWidth
        {
            get { return this.mNameColumnWidth; }
            set { this.mNameColumnWidth = value; }
        }

        public int DescriptionColumnWidth
        {
            get { return this.mDescriptionColumnWidth; }
            set { this.mDescriptionColumnWidth = value; }
        }

        public int LogColumnWidth
        {
            get { return this.mLogColumnWidth; }
            set { this.mLogColumnWidth = value; }

        }

        public int ValueExpressionColumnWidth
        {
            get { return this.mValueExpressionColumnWidth; }
            set { this.mValueExpressionColumnWidth = value; }
        }

        public int PropertyNameColumnWidth
        {
            get { return this.mPropertyNameColumnWidth; }
            set { this.mPropertyNameColumnWidth = value; }
        }

        public int PropertyValueColumnWidth
        {
            get { return this.mPropertyValueColumnWidth; }
            set { this.mPropertyValueColumnWidth = value; }
        }

        public int DetailsPanelWidth
        {
            get { return this.mDetailsPanelWidth; }
            set { this.mDetailsPanelWidth = value; }
        }
    }
}
