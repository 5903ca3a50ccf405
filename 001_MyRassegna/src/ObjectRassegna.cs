/*
 * Holds one item's content fields plus its display settings, and a list wrapper whose item list
 * starts empty and whose three commands stay null until set from outside.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using SQLite;

namespace MyRassegna
{
    public class myItemRassegna
    {
        /// <summary>
        /// The class has no change notification, so changing these display values after a view is
        /// bound does not refresh that view by itself.
        /// </summary>
        public double FontSize { get; set; }
        public bool Visible { get; set; }
        public bool Visible1 { get; set; }
        public Color TextColor { get; set; }
        public Color BackColor { get; set; }

        public int id { get; set; }
        public string titolo { get; set; }
        public string linkImmagine { get; set; }
        public string link { get; set; }
        public string completo { get; set; }
        public string autore { get; set; }
        public string publishingDate { get; set; }
        public string tag { get; set; }
        public int tagId { get; set; }
        /// <summary>
        /// The code does not derive pdate and publishingDate from each other, so the two can
        /// disagree.
        /// </summary>
        public DateTime pdate { get; set; }
        public string tipoFonte { get; set; }

        public bool placeholder { get; set; }
        public bool IsChecked { get; set; }
    }

    public class myListRassegna
    {
        public List<myItemRassegna> Items { get; set; }
        /// <summary>
        /// Items is non-null right after construction, but its public setter can still replace it
        /// with null.
        /// </summary>
        public myListRassegna()
        {
            Items = new List<myItemRassegna>();
        }

        public Command clear { get; set; }
        public Command clear_autore { get; set; }
        public Command clear_fonte { get; set; }

    }
}
