using System;
using System.Collections.Generic;

namespace MyRassegna.Models
{
    /// <summary>
    /// Descrizione Singolo articolo rassegna vedasi ritorno funzione Rassegna/getRassegna  
    /// </summary>
    public class ItemRassegna
    {
        /// <summary>
        /// Index articolo
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// Titolo
        /// </summary>
        public string titolo { get; set; }

        /// <summary>
        /// URL Immagine articolo
        /// </summary>
        public string linkImmagine { get; set; }

        /// <summary>
        /// URL Articolo originale
        /// </summary>
        public string link { get; set; }

        /// <summary>
        /// Testo articolo preprocessato da lorviLin  
        /// </summary>
        public string completo { get; set; }

        /// <summary>
        /// Autore articolo
        /// </summary>
        public string autore { get; set; }

        /// <summary>
        /// Data pubblimazione articolo
        /// </summary>
        public DateTime publishingDate { get; set; }

        /// <summary>
        /// Nome tag presente sull'articolo
        /// </summary>
        public string tag { get; set; }

        /// <summary>
        /// Id di tag presente sull'articolo
        /// </summary>
        public int tagId { get; set; }

        /// <summary>
        /// Stampa/web/facebook/google/etc
        /// </summary>
        public string tipoFonte { get; set; }
    }

    /// <summary>
    /// On the wire, titolo and completo arrive Base64 encoded. clMyRassegna decodes them before
    /// adding them to Items.
    /// </summary>
    public class Rassegna
    {
        /// <summary>
        /// Lista degli articoli
        /// </summary>
        public List<ItemRassegna> Items { get; set; }

        public Rassegna()
        {
            // Starts empty so that Clear and Add need no null check.
            Items = new List<ItemRassegna>();
        }
    }
}
