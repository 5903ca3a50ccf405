using SQLite;
using System;

namespace MyRassegna.Models
{
    /// <summary>
    /// Favourite articles, with the same columns as the Rassegna table. The Rassegna column names
    /// below are also spelled out by hand in the bulk INSERT built in clMyRassegna, so renaming one
    /// of those properties breaks that statement. Rassegna keeps titolo and completo Base64
    /// encoded, while getPreferiti reads these favourite columns as plain text.
    /// </summary>
    [Table("Preferiti")]
    public class clPreferitiTB
    {
        /// <summary>
        /// Id Monitoraggio
        /// </summary>
        public string monitoraggio { get; set; }

        /// <summary>
        /// Id issue
        /// </summary>
        public int idR { get; set; }

        /// <summary>
        /// Id rassegna
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Titolo articolo
        /// </summary>
        public string titolo { get; set; }

        /// <summary>
        /// Immagine rappresentativa dell'articolo
        /// </summary>
        public string linkImmagine { get; set; }

        /// <summary>
        /// Link all'articolo originale (è presente se fonte sito WEB) 
        /// </summary>
        public string link { get; set; }

        /// <summary>
        /// Testo preprocessato da lorviLin
        /// </summary>
        public string completo { get; set; }

        /// <summary>
        /// Autore
        /// </summary>
        public string autore { get; set; }

        /// <summary>
        /// Data di pubblicazione
        /// </summary>
        public DateTime publishingDate { get; set; }

        /// <summary>
        /// Nome tag
        /// </summary>
        public string tag { get; set; }

        /// <summary>
        /// Id tag
        /// </summary>
        public int tagId { get; set; }

        /// <summary>
        /// Fonte web/facebook/twiiter/youtube/google/etc
        /// </summary>
        public string tipoFonte { get; set; }
    }

    /// <summary>
    /// Table degli articoli delle issue del monitoraggio corrente
    /// </summary>
    [Table("Rassegna")]
    public class clRassegnaTB
    {
        /// <summary>
        /// Id Monitoraggio
        /// </summary>
        public string monitoraggio { get; set; }

        /// <summary>
        /// Id issue
        /// </summary>
        public int idR { get; set; }

        /// <summary>
        /// Id rassegna
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Titolo articolo
        /// </summary>
        public string titolo { get; set; }

        /// <summary>
        /// Immagine rappresentativa dell'articolo
        /// </summary>
        public string linkImmagine { get; set; }

        /// <summary>
        /// Link all'articolo originale (è presente se fonte sito WEB) 
        /// </summary>
        public string link { get; set; }

        /// <summary>
        /// Testo preprocessato da lorviLin
        /// </summary>
        public string completo { get; set; }

        /// <summary>
        /// Autore
        /// </summary>
        public string autore { get; set; }

        /// <summary>
        /// Data di pubblicazione
        /// </summary>
        public DateTime publishingDate { get; set; }

        /// <summary>
        /// Nome tag
        /// </summary>
        public string tag { get; set; }

        /// <summary>
        /// Id tag
        /// </summary>
        public int tagId { get; set; }

        /// <summary>
        /// Fonte web/facebook/twiiter/youtube/google/etc
        /// </summary>
        public string tipoFonte { get; set; }
    }

    /// <summary>
    /// Table delle issue del monitoraggio corrente
    /// </summary>
    [Table("Rassegne")]
    public class clRassegneTB
    {
        /// <summary>
        /// Id Monitoraggio
        /// </summary>
        public string monitoraggio { get; set; }
        /// <summary>
        /// Id issue
        /// </summary>
        public int id { get; set; }
        /// <summary>
        /// Data prima pubblicazione
        /// </summary>
        public DateTime data { get; set; }
        /// <summary>
        /// Data di ultima pubblicazione
        /// </summary>
        public DateTime modificato { get; set; }
    }
}
