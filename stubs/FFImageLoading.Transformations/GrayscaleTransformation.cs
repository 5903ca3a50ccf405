// Stand-in for FFImageLoading.Transformations: the grey scale transformation the XAML names. No image is drawn
// on this host, so it only names itself.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class GrayscaleTransformation : ITransformation
    {
        public string Key => "GrayscaleTransformation";
    }
}
