// Stand-in for DevExpress appearance objects (DevExpress.Utils): they hold what the designer code sets
// and pass font and colours on to the Windows Forms control that owns them.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public WordWrap WordWrap { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseImage { get; set; }
    }

    public class AppearanceObject
    {
        private readonly Control owner;
        private Font font;
        private Color foreColor, backColor;

        public AppearanceObject() { }
        public AppearanceObject(Control owner) { this.owner = owner; }

        public TextOptions TextOptions { get; } = new TextOptions();
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public Color BorderColor { get; set; }
        /// <summary>
        /// BackColor2 is only held in this stub and is never painted, unlike DevExpress, which
        /// paints it as the second colour of a gradient background.
        /// </summary>
        public Color BackColor2 { get; set; }

        public Font Font
        {
            get { return font ?? owner?.Font; }
            set { font = value; if (owner != null) owner.Font = value; }
        }
        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; if (owner != null) owner.ForeColor = value; }
        }
        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; if (owner != null) owner.BackColor = value; }
        }
    }
}
