// Stand-in for the game (namespace Verse), which is a host program that can't be had here: a plain
// map of cells, rooms, things and spawned pawns, with only what the mod's incident worker calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public class Def
    {
        public string defName;
    }

    public class ThingDef : Def
    {
        public bool ingestible;
        public bool rottable;
    }

    public class PawnKindDef : Def
    {
    }

    public class LetterDef : Def
    {
    }

    /// <summary>
    /// The game's IntVec3 also has a y coordinate; this stub keeps only x and z.
    /// </summary>
    public struct IntVec3
    {
        public int x;
        public int z;

        public IntVec3(int x, int z)
        {
            this.x = x;
            this.z = z;
        }

        public bool InBounds(Map map) => x >= 0 && z >= 0 && x < map.sizeX && z < map.sizeZ;

        public Room GetRoom(Map map)
        {
            IntVec3 cell = this;
            return map.rooms.FirstOrDefault(r => r.Cells.Contains(cell));
        }

        public List<Thing> GetThingList(Map map)
        {
            if (!map.things.TryGetValue(this, out List<Thing> list))
                map.things[this] = list = new List<Thing>();
            return list;
        }

        public override string ToString() => $"({x}, {z})";
    }

    public struct Rot4
    {
        public int AsInt;

        public static Rot4 Random => new Rot4 { AsInt = Rand.Next(0, 4) };
    }

    public struct IntRange
    {
        public int min;
        public int max;

        public IntRange(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public int RandomInRange => Rand.Next(min, max + 1);
    }

    public class Area
    {
        private readonly HashSet<IntVec3> cells = new HashSet<IntVec3>();

        public bool this[IntVec3 c]
        {
            get => cells.Contains(c);
            set { if (value) cells.Add(c); else cells.Remove(c); }
        }
    }

    public class AreaManager
    {
        public Area Home = new Area();
    }

    public class Map
    {
        public readonly int sizeX;
        public readonly int sizeZ;
        public AreaManager areaManager = new AreaManager();
        public List<Room> rooms = new List<Room>();
        public Dictionary<IntVec3, List<Thing>> things = new Dictionary<IntVec3, List<Thing>>();

        public Map(int sizeX, int sizeZ)
        {
            this.sizeX = sizeX;
            this.sizeZ = sizeZ;
        }

        public IEnumerable<IntVec3> AllCells =>
            from x in Enumerable.Range(0, sizeX) from z in Enumerable.Range(0, sizeZ) select new IntVec3(x, z);
    }

    public class Room
    {
        public List<IntVec3> Cells = new List<IntVec3>();
        public float Temperature;
        public Dictionary<RimWorld.RoomStatDef, float> stats = new Dictionary<RimWorld.RoomStatDef, float>();

        public float GetStat(RimWorld.RoomStatDef stat) => stats.TryGetValue(stat, out float value) ? value : 0f;
    }

    public class Thing
    {
        public ThingDef def;
        public IntVec3 Position;
    }

    public class FoodNeed
    {
        public float CurLevel;
    }

    public class Needs
    {
        public FoodNeed food = new FoodNeed();
    }

    public class Pawn : Thing
    {
        public PawnKindDef kindDef;
        public Needs needs = new Needs();
    }

    public struct PawnGenerationRequest
    {
        public PawnKindDef KindDef;

        public PawnGenerationRequest(PawnKindDef kind)
        {
            KindDef = kind;
        }
    }

    public static class PawnGenerator
    {
        public static Pawn GeneratePawn(PawnGenerationRequest request) =>
            new Pawn { kindDef = request.KindDef, def = new ThingDef { defName = request.KindDef.defName } };
    }

    public static class GenSpawn
    {
        /// <summary>
        /// rot is ignored here, while the game sets the thing's rotation from it; this stub only
        /// files the thing under its cell in map.things.
        /// </summary>
        public static Thing Spawn(Thing thing, IntVec3 loc, Map map, Rot4 rot)
        {
            thing.Position = loc;
            loc.GetThingList(map).Add(thing);
            return thing;
        }
    }

    public static class CellFinder
    {
        /// <summary>A random in-bounds cell no farther than radius from root.</summary>
        public static IntVec3 RandomClosewalkCellNear(IntVec3 root, Map map, int radius)
        {
            // The game's version takes only walkable cells reachable from root; this one takes any
            // in-bounds cell within radius, such as the 49 cells within 4 of (7, 7) on a 20 x 20
            // map.
            List<IntVec3> near = map.AllCells.Where(c =>
                (c.x - root.x) * (c.x - root.x) + (c.z - root.z) * (c.z - root.z) <= radius * radius).ToList();
            return near.RandomElement();
        }
    }

    public class LetterStack
    {
        public List<(string label, string text, LetterDef def, Thing target)> letters =
            new List<(string, string, LetterDef, Thing)>();

        public void ReceiveLetter(string label, string text, LetterDef def, Thing target) =>
            letters.Add((label, text, def, target));
    }

    public class TimeSlower
    {
        public int forcedNormalSpeedSignals;

        public void SignalForceNormalSpeedShort() => forcedNormalSpeedSignals++;
    }

    public class TickManager
    {
        public TimeSlower slower = new TimeSlower();
    }

    public static class Find
    {
        public static LetterStack LetterStack = new LetterStack();
        public static TickManager TickManager = new TickManager();
    }

    public static class Log
    {
        public static void Message(string text) => Console.WriteLine(text);
    }

    public static class Translator
    {
        /// <summary>The loaded Keyed strings; a key that is not there translates to itself.</summary>
        public static Dictionary<string, string> Keyed = new Dictionary<string, string>();

        public static string Translate(this string key) => Keyed.TryGetValue(key, out string text) ? text : key;
    }

    public static class Rand
    {
        private static readonly Random random = new Random();

        public static int Next(int min, int max) => random.Next(min, max);
    }

    public static class GenCollection
    {
        public static bool EnumerableNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();

        public static T RandomElement<T>(this IEnumerable<T> source)
        {
            List<T> list = source.ToList();
            return list[Rand.Next(0, list.Count)];
        }
    }
}
