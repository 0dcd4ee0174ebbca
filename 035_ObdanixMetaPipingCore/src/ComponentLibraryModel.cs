/*
 * Holds a component library (valves, flanges, bellows and sockets with a name, units and pipe
 * library reference) and keeps it on disk as JSON. LoadFromFile parses the file into a temporary
 * instance and copies it in through Clone. When the file is missing, LoadFromFile writes the
 * current state there instead. ContainsDN routes a component type to one of four linear searches
 * by DN string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obdanix.MetaPiping.Core
{
    public class ComponentLibraryModel
    {
        /// <summary>
        /// Every collection starts empty, so the DN searches and serialization work on a fresh
        /// model before any load.
        /// </summary>
        public ComponentLibraryModel()
        {
            Valves = new List<ValveModel>();
            Flanges = new List<PipeFlange>();
            Bellows = new List<BellowModel>();
            Sockets = new List<SocketModel>();
        }

        public int Version { get; set; }
        
        public string Name { get; set; }

        public string PipeLibrary { get; set; }

        public UNITSYSTEM Units { get; set; }

        public ComponentType Type { get; set; }

        public List<ValveModel> Valves { get; set; }

        public List<PipeFlange> Flanges { get; set; }

        public List<BellowModel> Bellows { get; set; }

        public List<SocketModel> Sockets { get; set; }

        /// <summary>
        /// Copies every field from aSource. The four lists are assigned by reference, so afterwards
        /// this model and aSource share the same list objects, and edits through either show in
        /// both.
        /// </summary>
        public void Clone(ComponentLibraryModel aSource)
        {
            Version = aSource.Version;
            Name = aSource.Name;
            PipeLibrary = aSource.PipeLibrary;
            Type = aSource.Type;
            Units = aSource.Units;
            Valves = aSource.Valves;
            Flanges = aSource.Flanges;
            Bellows = aSource.Bellows;
            Sockets = aSource.Sockets;
        }

        public bool LoadFromFile(string aFilename)
        {
            // When the file does not exist, the current in-memory state is written there and false
            // is returned, so a first call creates a default library file.
            if (File.Exists(aFilename))
            {
                try
                {
                    ComponentLibraryModel sourceModel = JsonConvert.DeserializeObject<ComponentLibraryModel>(File.ReadAllText(aFilename));
                    // Text that deserializes to null leaves this model unchanged.
                    if (sourceModel == null)
                    {
                        return false;
                    }

                    // Fields are replaced only after a full successful parse, so a load that ends
                    // in a caught cast or JSON error keeps the previous values.
                    Clone(sourceModel);
                    return true;
                }
                catch (InvalidCastException)
                {
                    return false;
                }
                catch (JsonException)
                {
                    return false;
                }
            }
            else
            {
                SaveToFile(aFilename);
            }
            return false;
        }

        public void SaveToFile(string aFilename)
        {
            // The version is forced to 1 before serialization, so each saved file records version
            // 1 whatever value was loaded.
            Version = 1;

            // Every exception during serialize or write is shown in a message, so the user knows
            // that a save failed.
            try
            {
                string jsonContent = JsonConvert.SerializeObject(this);

                File.WriteAllText(aFilename, jsonContent);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Returns true when any component of the given type has a DN equal to aPipeDN. The string
        /// comparison is ordinal and case-sensitive, and an unlisted type or an empty list yields
        /// false.
        /// </summary>
        public bool ContainsDN(ComponentType aType, string aPipeDN)
        {
            bool result;
            switch (aType)
            {
                case ComponentType.Valve: result = ContainsValveDN(aPipeDN); break;
                case ComponentType.Flange: result = ContainsFlangeDN(aPipeDN); break;
                case ComponentType.Bellow: result = ContainsBellowDN(aPipeDN); break;
                case ComponentType.Socket: result = ContainsSocketDN(aPipeDN); break;
                default: result = false; break;
            }
            return result;
        }

        /// <summary>
        /// Linear scan that stops at the first match. The three methods below follow the same
        /// pattern on their own lists.
        /// </summary>
        private bool ContainsValveDN(string aPipeDN)
        {
            foreach (var valve in Valves)
            {
                if (valve.DN == aPipeDN)
                {
                    return true;
                }
            }
            return false;
        }

        private bool ContainsFlangeDN(string aPipeDN)
        {
            foreach (var flange in Flanges)
            {
                if (flange.DN == aPipeDN)
                {
                    return true;
                }
            }
            return false;
        }

        private bool ContainsBellowDN(string aPipeDN)
        {
            foreach (var bellow in Bellows)
            {
                if (bellow.DN == aPipeDN)
                {
                    return true;
                }
            }
            return false;
        }

        private bool ContainsSocketDN(string aPipeDN)
        {
            foreach (var socket in Sockets)
            {
                if (socket.DN == aPipeDN)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
