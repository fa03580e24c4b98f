// Stand-in for FFImageLoading's CachedImage (FFImageLoading.Forms): a Xamarin.Forms Image, so its
// Source, SourceProperty and Aspect are the Image's own; the device stand-in shows the Source.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public bool DownsampleToViewSize { get; set; }
    }
}
