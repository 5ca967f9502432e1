// Stands in for the game server's machine table and the CDN's pack list: read from machines.json
// beside the program (the shared UI packs and one entry per slot machine).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Machine
    {
        public int Kind;
        public string Bundle;
        public string Scene;
        public string Alias;
        public int Level;
        public double Version = 1.0;
        public string Badge = string.Empty;
        public JsonObject Raw;
    }

    public class Pack
    {
        public string Name;
        public double Version = 1.0;
        public List<string> Prefabs = new List<string>();
    }

    public class MachineTable
    {
        public List<Pack> Packs = new List<Pack>();
        public List<Machine> Machines = new List<Machine>();

        public static MachineTable Load(string path)
        {
            MachineTable table = new MachineTable();
            JsonNode root = JsonNode.Parse(File.ReadAllText(path));
            foreach (JsonNode n in root["packs"].AsArray())
            {
                Pack pack = new Pack();
                pack.Name = (string)n["name"];
                if (n["version"] != null)
                {
                    pack.Version = (double)n["version"];
                }
                if (n["prefabs"] != null)
                {
                    foreach (JsonNode p in n["prefabs"].AsArray())
                    {
                        pack.Prefabs.Add((string)p);
                    }
                }
                table.Packs.Add(pack);
            }
            foreach (JsonNode n in root["machines"].AsArray())
            {
                Machine m = new Machine();
                m.Raw = n.AsObject();
                m.Kind = (int)n["kind"];
                m.Bundle = (string)n["bundle"];
                m.Scene = (string)n["scene"] ?? m.Bundle;
                m.Alias = (string)n["alias"] ?? m.Scene;
                m.Level = n["level"] != null ? (int)n["level"] : 1;
                if (n["version"] != null)
                {
                    m.Version = (double)n["version"];
                }
                if (n["badge"] != null)
                {
                    m.Badge = (string)n["badge"];
                }
                table.Machines.Add(m);
            }
            return table;
        }

        public Machine Find(int kind)
        {
            return Machines.Find(m => m.Kind == kind);
        }
    }
}
