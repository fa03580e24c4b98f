// Stand-in for Syncfusion's SfBorder (Syncfusion.Core.XForms): a ContentView around its Content that
// keeps the border and shadow settings; nothing is drawn, the device stand-in shows the Content.
using Xamarin.Forms;

namespace Syncfusion.XForms.Border
{
    public class SfBorder : ContentView
    {
        public Color BorderColor { get; set; }

        public double BorderWidth { get; set; }

        public bool HasShadow { get; set; }

        public Color ShadowColor { get; set; }

        public Thickness CornerRadius { get; set; }
    }
}
