using System;
using System.Collections.Generic;

namespace MyRassegna.Models
{
    /// <summary>
    /// Descrizione Singola rassegna vedasi ritorno funzione Rassegne   
    /// </summary>
    public class ItemRassegne
    {
        /// <summary>
        /// data and modificato differ when an issue changed after first publication, which
        /// getRassegne uses to drop cached articles.
        /// </summary>
        private int _id;
        private DateTime _data;
        private DateTime _modificato;

        /// <summary>
        /// Index rassegna   
        /// </summary>
        public int id { get { return _id; } set { _id = value; } }

        /// <summary>
        /// Data prima pubblicazione 
        /// </summary>
        public DateTime data { get { return _data; } set { _data = value; } }

        /// <summary>
        /// Data ultima pubblicazione    
        /// </summary>
        public DateTime modificato { get { return _modificato; } set { _modificato = value; } }
    }

    /// <summary>
    /// Valore ritornato all'App dalla funziona Rassegne  
    /// </summary>
    public class Rassegne
    {
        /// <summary>
        /// Lista delle rassegne  
        /// </summary>
        public List<ItemRassegne> Items { get; set; }

        public Rassegne()
        {
            // Starts empty so that getRassegne can Clear and refill it.
            Items = new List<ItemRassegne>();
        }
    }
}
