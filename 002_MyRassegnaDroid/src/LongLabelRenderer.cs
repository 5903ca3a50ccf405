/*
 * Replaces every Label's Android renderer and sets an unlimited maximum line count, so long text
 * wraps instead of being cut off.
 */
using MyRassegna.Droid;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Label), typeof(LongLabelRenderer))]
namespace MyRassegna.Droid
{
    class LongLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);
            Control?.SetMaxLines(int.MaxValue);
        }
    }
}
