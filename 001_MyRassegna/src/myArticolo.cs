/*
 * Article model for binding, with display colours and a selection flag, in which completo is the
 * one property that notifies bound views when it is set.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace MyRassegna
{
    public class myArticolo : INotifyPropertyChanged
    {
        public Color TextColor { get; set; }
        public Color BackColor { get; set; }

        public int id{ get; set; }
        public string titolo{ get; set; }
        public string link{ get; set; }
        public string linkImmagine{ get; set; }
        string _completo;
        /// <summary>
        /// Views bound to the other properties only see the values present at binding time; changes
        /// to them raise no PropertyChanged.
        /// </summary>
        public string completo {

            get => _completo; set
            {
                _completo = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("completo"));
            }
        }


        public string autore{ get; set; }
        public string publishingDate{ get; set; }
        public string tag{ get; set; }
        public string tipoFonte{ get; set; }

        public bool IsChecked { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
