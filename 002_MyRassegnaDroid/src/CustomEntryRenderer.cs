/*
 * Replaces the Android renderer for every Entry so that its native hint (placeholder) text is
 * drawn in one fixed hex color instead of the platform default.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using MyRassegna.Droid;

[assembly: ExportRenderer(typeof(Entry), typeof(CustomEntryRenderer))]
namespace MyRassegna.Droid
{
    class CustomEntryRenderer : Xamarin.Forms.Platform.Android.EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            // Control can still be null after the base call, so the color is set only once the
            // native view exists.
            if (Control != null)
            {
                Control.SetHintTextColor(Android.Graphics.Color.ParseColor("#4c4c4c"));
            }
        }
    }
}
