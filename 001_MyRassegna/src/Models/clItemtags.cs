using System;
using System.Collections.Generic;

namespace MyRassegna.Models
{
    /// <summary>
    /// Descrizione Singolo tag recuperato da  vedasi getRassegna   
    /// </summary>
    public class TagItem
    {
        /// <summary>
        /// Nome tag
        /// </summary>
        public string tag { get; set; }

        /// <summary>
        /// Index tag
        /// </summary>
        public int tagId { get; set; }

        /// <summary>
        /// Livello 
        /// </summary>
        public int level { get; set; }
        
    }

    /// <summary>
    /// getTags does not deserialize into this type. It strips ordina and reads a dictionary of
    /// TagItem instead.
    /// </summary>
    public class Tags
    {
        /// <summary>
        /// Lista di singoli oggetti TagItem  
        /// </summary>
        public List<TagItem> Items { get; set; }

        /// <summary>
        /// Opzione attiva ordinata
        /// </summary>
        public bool ordina { get; set; }

        public Tags()
        {
            Items = new List<TagItem>();
        }
    }
}
