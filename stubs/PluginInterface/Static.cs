// Stand-in for the host SDK's shared resources (_static): every picture it is asked for is a blank placeholder.
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace PluginInterface
{
    public static class _static
    {
        public static ResourceManager rm = new BlankPictures();

        private sealed class BlankPictures : ResourceManager
        {
            public override object GetObject(string name) => GetObject(name, null);
            public override object GetObject(string name, CultureInfo culture) => new Bitmap(265, 120);
        }
    }
}
