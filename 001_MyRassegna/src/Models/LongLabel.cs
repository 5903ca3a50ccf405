/*
 * Label subclass that adds no members; its constructor is empty.
 */
using Xamarin.Forms;

namespace MyRassegna.Models
{
    public class LongLabel : Label
    {
        public LongLabel()
        {
        }
    }
}
