/*
 * Serializable description of one AI army: the arena it belongs to, a display name, and an ordered
 * list of spawn entries, each offering weighted troop choices and a destination. Save writes it to
 * a file as XML and Load reads such a file back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace EpicSim3.Battle.SinglePlayer
{
    /// <summary>
    /// XmlSerializer needs the public fields and parameterless constructor this class provides.
    /// </summary>
    [Serializable]
    public class TroopSettings
    {
        [SerializeField]
        public int ArenaId;
        [SerializeField]
        public string SettingsName = string.Empty;
        [SerializeField]
        public List<TroopsToSpawnInfos> TroopPositions = new List<TroopsToSpawnInfos>();
        public void Save(string path)
        {
            var serializer = new XmlSerializer(typeof(TroopSettings));
            var writer = new StreamWriter(path);
            serializer.Serialize(writer, this);
            writer.Close();
        }

        /// <summary>
        /// Returns a new instance read from the file and leaves this instance unchanged; a missing
        /// file makes FileStream throw.
        /// </summary>
        public TroopSettings Load(string path)
        {
            Debug.Log("Load " + path);
            var serializer = new XmlSerializer(typeof(TroopSettings));
            using (FileStream reader = new FileStream(path, FileMode.Open))
            {
                TroopSettings troopSettings = serializer.Deserialize(reader) as TroopSettings;
                reader.Close();
                return troopSettings;
            }
        }
    }
}
