// Stands in for the game server's machine table and the CDN's pack list: the shared UI packs from
// packs.json, the slot machines from the machine table shared with the Player (stubs/machines.json,
// copied beside the program): kind, scene, bundle and name of each row.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Machine
    {
        public int Kind;
        public string Bundle;
        public string Scene;
        public string Alias;
        public int Level = 1;
        public double Version = 1.0;
        public string Badge = string.Empty;
        public JsonObject Row;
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

        public static MachineTable Load(string packsPath, string machinesPath)
        {
            MachineTable table = new MachineTable();
            JsonNode packs = JsonNode.Parse(File.ReadAllText(packsPath));
            foreach (JsonNode n in packs["packs"].AsArray())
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

            if (!File.Exists(machinesPath))
            {
                Console.WriteLine("[server] no machine table at " + machinesPath + ": the lobby has no machines");
                return table;
            }
            JsonNode root = JsonNode.Parse(File.ReadAllText(machinesPath));
            foreach (JsonNode n in root["machines"].AsArray())
            {
                if (n["kind"] == null || n["scene"] == null)
                {
                    continue;
                }
                Machine m = new Machine();
                m.Row = n.AsObject();
                m.Kind = (int)n["kind"];
                m.Scene = (string)n["scene"];
                m.Bundle = (string)n["bundle"] ?? m.Scene.ToLowerInvariant();
                m.Alias = (string)n["name"] ?? m.Scene;
                if (n["version"] != null)
                {
                    m.Version = (double)n["version"];
                }
                table.Machines.Add(m);
            }
            // The lobby lists the machines by kind; the first four are open from level 1, each
            // later one three levels further.
            table.Machines.Sort((a, b) => a.Kind.CompareTo(b.Kind));
            for (int i = 0; i < table.Machines.Count; i++)
            {
                Machine m = table.Machines[i];
                m.Level = m.Row["level"] != null ? (int)m.Row["level"] : (i < 4 ? 1 : (i - 3) * 3);
            }
            return table;
        }

        public Machine Find(int kind)
        {
            return Machines.Find(m => m.Kind == kind);
        }
    }
}
