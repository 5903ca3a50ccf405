/*
 * Entry control that starts with white text, set in its constructor.
 */
using Xamarin.Forms;

namespace MyRassegna.Models
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
            TextColor = Color.White;
        }
    }
}
