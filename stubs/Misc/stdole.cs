// Stand-in for the OLE picture type (stdole.IPictureDisp): a picture object that holds a .NET image.
using System.Drawing;

namespace stdole
{
    public interface IPictureDisp
    {
        Image Image { get; }
    }

    public class StdPicture : IPictureDisp
    {
        public StdPicture(Image image)
        {
            Image = image;
        }

        public Image Image { get; private set; }
    }
}
