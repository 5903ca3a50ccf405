// Stand-in for FFImageLoading (FFImageLoading.Forms): an Image with a list of transformations, and the image
// service's set-up calls. Images load through Xamarin.Forms' own image sources; no renderer draws them here.
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        string Key { get; }
    }
}

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public HttpClient HttpClient { get; set; }
    }
}

namespace FFImageLoading
{
    public sealed class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Config.Configuration Config { get; private set; }

        public void Initialize(Config.Configuration configuration) => Config = configuration;
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public List<Work.ITransformation> Transformations { get; set; } = new List<Work.ITransformation>();
    }
}

namespace FFImageLoading.Forms.Platform
{
    public static class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer) { }

        public static void InitImageViewHandler() { }
    }
}
