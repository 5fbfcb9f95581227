// Stand-in for the host SDK's _static helpers: the host's resource libraries (its icons and pictures;
// here each is a blank placeholder of the size its name ends with, e.g. "_32x32") and the mouse check
// the plug-in's grids make before a double-click acts on a row.
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace PluginInterface
{
    public static class _static
    {
        public static readonly ResourceManager Resource_LIB_and_ETC = new PlaceholderPictures();
        public static readonly ResourceManager rm = new PlaceholderPictures();

        /// <summary>True when the left button was used on a data row of the view.</summary>
        public static bool _MouseCheck(MouseEventArgs e, GridView view)
        {
            GridHitInfo hit = view.CalcHitInfo(e.Location);
            return e.Button == MouseButtons.Left && hit.InRow && hit.RowHandle >= 0;
        }

        private class PlaceholderPictures : ResourceManager
        {
            public override object GetObject(string name) => GetObject(name, null);

            public override object GetObject(string name, CultureInfo culture)
            {
                Match size = Regex.Match(name ?? string.Empty, @"(\d+)x(\d+)$");
                return size.Success ? new Bitmap(int.Parse(size.Groups[1].Value), int.Parse(size.Groups[2].Value)) : new Bitmap(16, 16);
            }
        }
    }
}
