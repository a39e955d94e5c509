// Stand-in for the vendor's shared icon list: a name gets its image (icon file, else blank placeholder) when first asked for, and keeps its index.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSUtils
{
    public class TSImageList
    {
        private readonly ImageList mImageList;

        internal TSImageList(int size)
        {
            mImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(size, size) };
            Images = new TSImageCollection(mImageList);
        }

        public TSImageCollection Images { get; private set; }

        internal ImageList WinFormsImageList
        {
            get { return mImageList; }
        }

        public static implicit operator ImageList(TSImageList list)
        {
            return list == null ? null : list.mImageList;
        }
    }

    public class TSImageCollection
    {
        private readonly ImageList mImageList;

        internal TSImageCollection(ImageList imageList)
        {
            mImageList = imageList;
        }

        public Image this[int index]
        {
            get { return index >= 0 && index < mImageList.Images.Count ? mImageList.Images[index] : null; }
        }

        public Image this[string key]
        {
            get { return this[IndexOfKey(key)]; }
        }

        public int Count
        {
            get { return mImageList.Images.Count; }
        }

        public bool ContainsKey(string key)
        {
            return mImageList.Images.ContainsKey(key);
        }

        public StringCollection Keys
        {
            get { return mImageList.Images.Keys; }
        }

        // The index of the named icon; a name seen for the first time is added as a blank placeholder.
        public int IndexOfKey(string key)
        {
            if (string.IsNullOrEmpty(key))
                return -1;
            int index = mImageList.Images.IndexOfKey(key);
            if (index < 0)
            {
                mImageList.Images.Add(key, TSImages.LoadImage(key, mImageList.ImageSize));
                index = mImageList.Images.Count - 1;
            }
            return index;
        }
    }

    public static class TSImages
    {
        private static TSImageList sImageList;
        private static TSImageList sLargeImageList;
        private static string[] sIconFolders = new string[0];

        public static TSImageList ImageList
        {
            get
            {
                if (sImageList == null)
                    CreateLists(Engine.Current);
                return sImageList;
            }
        }

        public static TSImageList LargeImageList
        {
            get
            {
                if (sLargeImageList == null)
                    CreateLists(Engine.Current);
                return sLargeImageList;
            }
        }

        public static void Initialize(Engine engine)
        {
            ReleaseImageList();
            CreateLists(engine);
        }

        // Starts both lists with the adapters' icons at their small icon indexes (no engine yet: empty lists).
        private static void CreateLists(Engine engine)
        {
            sImageList = new TSImageList(16);
            sLargeImageList = new TSImageList(32);
            if (engine == null)
                return;
            sIconFolders = IconFolders(engine);
            List<Adapter> adapters = new List<Adapter>();
            for (int i = 0; i < engine.NumAdapters; i++)
                adapters.Add(engine.GetAdapter(i));
            adapters.Sort((a, b) => a.SmallIconIndex.CompareTo(b.SmallIconIndex));
            foreach (Adapter adapter in adapters)
            {
                while (sImageList.Images.Count <= adapter.SmallIconIndex)
                {
                    string key = sImageList.Images.Count == adapter.SmallIconIndex ? "Adapter_" + adapter.KeyName : "Unused_" + sImageList.Images.Count;
                    sImageList.Images.IndexOfKey(key);
                    sLargeImageList.Images.IndexOfKey(key);
                }
            }
        }

        // The named icon file of the first icon folder that has it, at the given size; a blank placeholder otherwise.
        internal static Image LoadImage(string name, Size size)
        {
            return LoadImage(name, size, sIconFolders);
        }

        internal static string[] IconFolders(Engine engine)
        {
            return new[] { engine.GetTestStandPath(TestStandPaths.TestStandPath_CustomIconsFolder), engine.GetTestStandPath(TestStandPaths.TestStandPath_IconsFolder) };
        }

        internal static Image LoadImage(string name, Size size, string[] folders)
        {
            foreach (string folder in folders)
            {
                string path = Path.Combine(folder, name.Replace('\\', Path.DirectorySeparatorChar));
                if (!File.Exists(path))
                    continue;
                try
                {
                    if (path.EndsWith(".ico", StringComparison.OrdinalIgnoreCase))
                    {
                        using (Icon icon = new Icon(path, size))
                            return new Bitmap(icon.ToBitmap(), size);
                    }
                    using (Image image = Image.FromFile(path))
                        return new Bitmap(image, size);
                }
                catch (Exception e) when (e is ArgumentException || e is IOException || e is OutOfMemoryException)
                {
                    break;
                }
            }
            return new Bitmap(size.Width, size.Height);
        }

        public static void ReleaseImageList()
        {
            if (sImageList != null)
                sImageList.WinFormsImageList.Dispose();
            if (sLargeImageList != null)
                sLargeImageList.WinFormsImageList.Dispose();
            sImageList = null;
            sLargeImageList = null;
        }

        public static Icon ImageToIcon(Image image)
        {
            if (image == null)
                return null;
            // Writes a one-image .ico (32-bit DIB with an empty AND mask) and loads it.
            using (Bitmap bitmap = new Bitmap(image))
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                int w = bitmap.Width, h = bitmap.Height;
                int maskStride = ((w + 31) / 32) * 4;
                int dataSize = 40 + w * h * 4 + maskStride * h;
                writer.Write((short)0); writer.Write((short)1); writer.Write((short)1);
                writer.Write((byte)(w >= 256 ? 0 : w)); writer.Write((byte)(h >= 256 ? 0 : h));
                writer.Write((byte)0); writer.Write((byte)0);
                writer.Write((short)1); writer.Write((short)32);
                writer.Write(dataSize); writer.Write(22);
                writer.Write(40); writer.Write(w); writer.Write(h * 2);
                writer.Write((short)1); writer.Write((short)32);
                writer.Write(0); writer.Write(w * h * 4);
                writer.Write(0); writer.Write(0); writer.Write(0); writer.Write(0);
                for (int y = h - 1; y >= 0; y--)
                {
                    for (int x = 0; x < w; x++)
                        writer.Write(bitmap.GetPixel(x, y).ToArgb());
                }
                writer.Write(new byte[maskStride * h]);
                writer.Flush();
                stream.Position = 0;
                return new Icon(stream);
            }
        }
    }
}
