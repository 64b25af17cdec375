using System.Linq.Expressions;
using UnityEngine;

namespace ParadoxNotion
{
    ///<summary> Class to easily create events and event listeners to send around </summary>
    public class EventData
    {
        public EventData(string name) { this.name = name; }
        public string name { get; private set; }
        /// <summary>
        /// Read through GetValue on every access; null unless a subclass overrides it.
        /// </summary>
        public object value { get { return GetValue(); } }

        protected virtual object GetValue() { return null; }
    }
}
