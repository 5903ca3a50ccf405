/*
 * Holds the user settings: a login pair for the regular account, a second pair for guest mode,
 * four color strings, volume and font size. They are stored as JSON in settings.ini through the
 * platform IFileHelper. Every property setter raises PropertyChanged so that bound views refresh.
 * Load parses the file into a temporary instance and copies it over this one. Reset2Default and
 * ResetColori change values and then save at once.
 */
using System.ComponentModel;

using MyRassegna.Helpers;
using Xamarin.Forms;

using Newtonsoft.Json;

namespace MyRassegna.Models
{
    public class Impostazioni : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the account pair (username/password) and the guest pair
        /// (ousername/opassword); Login writes one pair or the other, depending on App.Ospite.
        /// </summary>
        private string monitoraggio;
        private string username;
        private string password;
        private string ousername;
        private string opassword;

        public event PropertyChangedEventHandler PropertyChanged;
        public string Monitoraggio
        {
            get { return monitoraggio; }
            set { monitoraggio=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Monitoraggio")); }
        }
        public string Username
        {
            get { return username; }
            set { username=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Username")); }
        }
        public string Password
        {
            get { return password; }
            set { password=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Password")); }
        }
        public string OUsername
        {
            get { return ousername; }
            set { ousername=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OUsername")); }
        }
        public string OPassword
        {
            get { return opassword; }
            set { opassword=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("OPassword")); }
        }
        public string ColorGray
        {
            get { return cGray; }
            set { cGray=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ColorGray")); }
        }
        public string ColorTitle
        {
            get { return cTitle; }
            set { cTitle=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ColorTitle")); }
        }
        public string ColorText
        {
            get { return cText; }
            set { cText=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ColorText")); }
        }
        public string ColorBack
        {
            get { return cBack; }
            set { cBack=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ColorBack")); }
        }
        /// <summary>
        /// These initializers give the defaults for new instances and for any field missing from
        /// settings.ini, because Json.NET builds a fresh instance before it fills it; ResetColori
        /// writes the same four values again.
        /// </summary>
        private string cGray = "aaaaaa";
        private string cTitle = "79A236";
        private string cText = "0080FF";
        private string cBack = "000000";
        public double Volume
        {
            get { return volume; }
            set { volume=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Volume")); }
        }
        public int FontSize
        {

            get { return cFontSize; }
            set { cFontSize=value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("FontSize")); }
        }
        /// <summary>
        /// Font size starts at 1 and volume at 0.8 until Load or a setter changes them.
        /// </summary>
        private int cFontSize = 1;
        private double volume = 0.8;
        public Impostazioni()
        {
            // Only monitoraggio starts as an empty string; the four credential fields stay null
            // until they are set or loaded.
            monitoraggio = "";
        }

        /// <summary>
        /// Copy delle opzioni
        /// </summary>
        /// <param name="other">Opzioni rif.</param>
        private void Copy(Impostazioni other)
        {
            // Credentials and colors are written to their fields directly, so they raise no
            // PropertyChanged; only Volume and FontSize go through setters and notify bound views.
            monitoraggio = other.Monitoraggio;
            username = other.Username;
            password = other.Password;
            ousername = other.OUsername;
            opassword = other.OPassword;
            cGray = other.ColorGray;
            cTitle = other.ColorTitle;
            cText = other.ColorText;
            cBack = other.ColorBack;
            Volume = other.volume;
            FontSize = other.cFontSize;
        }

        /// <summary>
        /// Salva Opzioni nel file settings.ini
        /// </summary>
        public void Save()
        {
            string fileName = "";
            IFileHelper h = DependencyService.Get<IFileHelper>();
            fileName = h.getPath("settings.ini");
            // Json.NET writes the public properties, so the file holds both credential pairs, the
            // colors, the volume and the font size.
            string s = JsonConvert.SerializeObject(this);
            h.SaveFile(fileName, s);
        }

        /// <summary>
        /// Carica Opzioni dal file settings.ini
        /// </summary>
        public void Load()
        {
            string fileName = "";
            IFileHelper h = DependencyService.Get<IFileHelper>();
            fileName = h.getPath("settings.ini");
            string s = "";
            // When the file can't be read or is empty, nothing is copied and the current values
            // stay as they are.
            if (h.LoadFile(fileName, out s))
                if (s != "")
                {
                    Impostazioni tmp = JsonConvert.DeserializeObject<Impostazioni>(s);
                    Copy(tmp);
                }
        }
        /// <summary>
        /// Reset a opzioni predefinite 
        /// </summary>
        public void Reset2Default()
        {
            // Copying a fresh instance clears both credential pairs as well as the colors, volume
            // and font size, and Save overwrites settings.ini with those defaults.
            Copy(new Impostazioni());
            Save();
        }

        /// <summary>
        /// Reset opzioni colori 
        /// </summary>
        public void ResetColori()
        {
            // These go through the setters, so each change notifies bound views; credentials,
            // volume and font size are left as they are.
            ColorGray = "aaaaaa";
            ColorTitle = "79A236";
            ColorText = "0080FF";
            ColorBack = "000000";
            Save();
        }
    }
}
