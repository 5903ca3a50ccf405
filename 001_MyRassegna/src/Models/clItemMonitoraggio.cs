using System.Collections.Generic;
using Xamarin.Forms;

namespace MyRassegna.Models
{
    /// <summary>
    /// Descrizione Singolo monitoraggio recupera da account lorviLin   
    /// </summary>
    public class clItemMonitoraggio
    {
        /// <summary>
        /// Dimensione default del font per il monitoraggio   
        /// </summary>
        public double FontSize { get; set; }

        /// <summary>
        /// Colore default del testo del monitoraggio lista rassegne   
        /// </summary>
        public Color TextColor { get; set; }

        /// <summary>
        /// Nome monitoraggio in minuscolo recuperato da account lorviLin   
        /// </summary>
        public string lower { get; set; }

        /// <summary>
        /// Nome monitoraggio    
        /// </summary>
        public string compact { get; set; }

        /// <summary>
        /// Like the other members, the name is the key Json.NET reads from the login response, so
        /// renaming it breaks deserialization.
        /// </summary>
        public string full { get; set; }

        /// <summary>
        /// Link alla sezione MyRassegna del sito lorviLin   
        /// </summary>
        public string link { get; set; }
    }

    /// <summary>
    /// Valore ritornato all'App dalla funziona login   
    /// </summary>
    public class clItemMonitoraggi
    {
        /// <summary>
        /// Lista dei monitoraggi   
        /// </summary>
        public List<clItemMonitoraggio> Items { get; set; }

        /// <summary>
        /// Costruttore   
        /// </summary>
        public clItemMonitoraggi()
        {
            // Items starts as an empty list, so Login can call Clear and Add without a null check.
            Items = new List<clItemMonitoraggio>();
        }
    }

    /// <summary>
    /// Descrizione Monitoraggio obsoleta   
    /// </summary>
    public class ItemMonitoraggio
    {
        /// <summary>
        /// Nome monitoraggio   
        /// </summary>
        public string Monitoraggio { get; set; }
    }

    /// <summary>
    /// Valore ritornato all'App dalla funzione login obsoleta   
    /// </summary>
    public class Monitoraggi
    {
        public List<ItemMonitoraggio> Items { get; set; }

        public Monitoraggi()
        {
            // Starts empty so that callers never see a null list.
            Items = new List<ItemMonitoraggio>();
        }
    }
}
