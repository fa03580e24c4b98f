// Stand-in for Plugin.Clipboard: the clipboard keeps the last text set, for the device stand-in to
// show.
namespace Plugin.Clipboard
{
    public interface IClipboard
    {
        void SetText(string text);

        string GetText();
    }

    public static class CrossClipboard
    {
        public static IClipboard Current { get; } = new Clipboard();

        private class Clipboard : IClipboard
        {
            private string _Text;

            public void SetText(string text) => _Text = text;

            public string GetText() => _Text;
        }
    }
}
