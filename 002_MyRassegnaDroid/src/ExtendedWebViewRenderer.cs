/*
 * Makes ExtendedWebView grow to fit its loaded page. The renderer keeps both the native view and
 * the Forms element. On first attach it installs a client whose page-finished callback waits for
 * the content height, then copies it into the element's HeightRequest.
 */
using System.Threading.Tasks;
using MyRassegna.Droid;
using Android.Webkit;
using MyRassegna.Models;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ExtendedWebView), typeof(ExtendedWebViewRenderer))]
namespace MyRassegna.Droid
{
    public class ExtendedWebViewRenderer : WebViewRenderer
    {
        private Android.Webkit.WebView _webView;
        /// <summary>
        /// The ExtendedWebView this renderer draws, which its client resizes when the page has loaded.
        /// </summary>
        private ExtendedWebView _xwebView;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            _xwebView = e.NewElement as ExtendedWebView;
            _webView = Control;

            // The client is installed only on first attach; later element changes keep the client
            // already on the native view.
            if (e.OldElement == null)
            {
                _webView.SetWebViewClient(new ExtendedWebViewClient { renderer = this });
            }
        }

        private class ExtendedWebViewClient : WebViewClient
        {
            public ExtendedWebViewRenderer renderer;

            /// <summary>
            /// The callback is async void, so the base call runs after the wait, and any exception
            /// goes to the UI thread's handler.
            /// </summary>
            public async override void OnPageFinished(Android.Webkit.WebView view, string url)
            {
                if (renderer._xwebView != null)
                {
                    // Waits for ContentHeight to leave 0 for at most 10 × 100 ms, about one
                    // second. After that, the height is applied even if it is still 0.
                    var retries = 10;

                    while (view.ContentHeight == 0 && retries-- > 0)
                    {
                        await Task.Delay(100);
                    }

                    renderer._xwebView.HeightRequest = view.ContentHeight;
                }
                base.OnPageFinished(view, url);
            }
        }
    }
}
