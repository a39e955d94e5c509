// Stand-in for the vendor's start-up helper: takes the environment path and feature toggles off the command line, and gives the splash image.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace NationalInstruments.TestStand.Utility
{
    public static class TSHelper
    {
        private static readonly Dictionary<string, bool> sFeatureToggles = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        public static IDictionary<string, bool> FeatureToggles
        {
            get { return sFeatureToggles; }
        }

        // Takes "/env <path>" (or "/env=<path>") out of args and returns the path; defaultPath when it is absent.
        // When keepArgument is true the arguments stay in args.
        public static string ParseEnvironmentPathFromArgs(ref string[] args, bool keepArgument, string defaultPath)
        {
            List<string> rest = new List<string>();
            string path = defaultPath;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                if (arg.StartsWith("/env=", StringComparison.OrdinalIgnoreCase))
                {
                    path = arg.Substring(5).Trim('"');
                    if (keepArgument)
                        rest.Add(arg);
                }
                else if (string.Equals(arg, "/env", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                {
                    path = args[i + 1].Trim('"');
                    if (keepArgument)
                    {
                        rest.Add(arg);
                        rest.Add(args[i + 1]);
                    }
                    i++;
                }
                else
                {
                    rest.Add(arg);
                }
            }
            args = rest.ToArray();
            return path;
        }

        // Takes "/featureToggle:Name=true|false" (or just "/featureToggle:Name" for true) out of args and records them.
        public static void SetFeatureTogglesFromArgs(ref string[] args, bool keepArgument)
        {
            const string prefix = "/featureToggle:";
            List<string> rest = new List<string>();
            foreach (string arg in args)
            {
                if (!arg.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    rest.Add(arg);
                    continue;
                }
                string toggle = arg.Substring(prefix.Length);
                int eq = toggle.IndexOf('=');
                bool value = true;
                if (eq >= 0)
                {
                    bool.TryParse(toggle.Substring(eq + 1), out value);
                    toggle = toggle.Substring(0, eq);
                }
                if (toggle.Length > 0)
                    sFeatureToggles[toggle] = value;
                if (keepArgument)
                    rest.Add(arg);
            }
            args = rest.ToArray();
        }

        // No splash art ships: a blank dark placeholder of the splash window's size (770 x 442, which the about box's white
        // text lines at the bottom need), a GIF of two blank frames, as the animated art is one.
        public static Image GetTestStandAnimatedSplashImage()
        {
            List<byte> gif = new List<byte> { 0x47, 0x49, 0x46, 0x38, 0x39, 0x61, 0x02, 0x03, 0xBA, 0x01, 0x80, 0, 0, 0x20, 0x30, 0x60, 0, 0, 0,
                0x21, 0xFF, 0x0B };
            gif.AddRange(System.Text.Encoding.ASCII.GetBytes("NETSCAPE2.0"));
            gif.AddRange(new byte[] { 3, 1, 0, 0, 0 });
            for (int frame = 0; frame < 2; frame++)
                gif.AddRange(new byte[] { 0x21, 0xF9, 4, 0, 10, 0, 0, 0, 0x2C, 0, 0, 0, 0, 1, 0, 1, 0, 0, 2, 2, 0x44, 1, 0 });
            gif.Add(0x3B);
            return Image.FromStream(new System.IO.MemoryStream(gif.ToArray()));
        }
    }
}
