using MyRassegna.Helpers;
using Xamarin.Forms;

using Newtonsoft.Json;

namespace MyRassegna.Models
{
    /// <summary>
    /// Opzioni di accessibilità
    /// </summary>
    class Accessibility
    {
        /// <summary>
        /// Attiva opzione di accessibilità Daltonismo
        /// </summary>
        public bool bGray { get; set; }

        /// <summary>
        /// Attiva opzione di accessibilità Contrasto elevato
        /// </summary>
        public bool bContrastoE { get; set; }

        /// <summary>
        /// Attiva opzione di accessibilità Incremento Dimensione font
        /// </summary>
        public float FontSize { get; set; } = 1;

        /// <summary>
        /// Volume apssaggio dei pezzi sulla sintesi vocale
        /// </summary>
        public float Volume { get; set; }

        /// <summary>
        /// Copy Opzioni 
        /// </summary>
        /// <param name="other">Rif. opzioni</param>
        private void Copy(Accessibility other)
        {
            bGray = other.bGray;
            bContrastoE = other.bContrastoE;
            // A stored scale of 0 falls back to the default 1, so text is never scaled to nothing.
            FontSize = other.FontSize != 0 ? other.FontSize : 1;
            Volume = other.Volume;
        }

        /// <summary>
        /// Salva Opzioni nel file accessibility.ini
        /// </summary>
        public void Save()
        {
            string fileName = "";
            IFileHelper h = DependencyService.Get<IFileHelper>();
            fileName = h.getPath("accessibility.ini");
            // All public properties are serialized. Renaming one changes the file key, and older
            // files then lose that value on load.
            string s = JsonConvert.SerializeObject(this);
            h.SaveFile(fileName, s);
        }

        /// <summary>
        /// Carica Opzioni dal file accessibility.ini
        /// </summary>
        public void Load()
        {
            string fileName = "";
            IFileHelper h = DependencyService.Get<IFileHelper>();
            fileName = h.getPath("accessibility.ini");
            string s = "";
            // A missing or empty file leaves the current values untouched, so the defaults stay in
            // place.
            if (h.LoadFile(fileName, out s))
                if (s != "")
                {
                    Accessibility tmp = JsonConvert.DeserializeObject<Accessibility>(s);
                    Copy(tmp);
                }
        }
    }
}
