using System.Drawing;

namespace SeqEdit.Properties
{
    // The program's own art. The icons are missing art, so both are one blank placeholder icon.
    internal static class Resources
    {
        private static Icon sBlankIcon;

        private static Icon BlankIcon
        {
            get
            {
                if (sBlankIcon == null)
                {
                    using (Bitmap bitmap = new Bitmap(32, 32))
                        sBlankIcon = Icon.FromHandle(bitmap.GetHicon());
                }
                return sBlankIcon;
            }
        }

        internal static Icon teststand_64bit
        {
            get { return BlankIcon; }
        }

        internal static Icon teststand_32bit
        {
            get { return BlankIcon; }
        }
    }
}
