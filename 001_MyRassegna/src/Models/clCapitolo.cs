using Xamarin.Forms;

namespace MyRassegna.Models
{
    /// <summary>
    /// Descrizione capitoli canale TV
    /// </summary>
    public class clCapitolo
    {
        /// <summary>
        /// dimensione font del capitolo in lettura (calcolata in base al numero totale di capitolo)   
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// Id del capitolo
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Titolo del capitolo
        /// </summary>
        public string capitolo { get; set; }

        /// <summary>
        /// Ordinal del capitolo
        /// </summary>
        public int numero { get; set; }

        /// <summary>
        /// Colore di sfondo
        /// </summary>
        public Color bgColor { get; set; }

        /// <summary>
        /// Colore di primo piano
        /// </summary>
        public Color frColor { get; set; }

        /// <summary>
        /// Descrizione numero ordinale
        /// </summary>
        public string sNumero { get; set; }
    }
}
