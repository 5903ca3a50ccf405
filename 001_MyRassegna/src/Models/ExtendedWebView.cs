/*
 * WebView subclass that adds no members; its constructor is empty.
 */
using Xamarin.Forms;

namespace MyRassegna.Models
{
    public class ExtendedWebView : WebView
    {
        public ExtendedWebView()
        {
        }
    }
}
