// Does the game's part for the mod, and no more: loads the mod from its folder, binds its DefOf
// fields, builds a small map whose home area holds a dirty, warm room with food and a rottable
// thing, then asks the incident worker to fire and prints what happened.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using RimWorld;
using Verse;

namespace HungryRadroach
{
    static class Program
    {
        static void Main(string[] args)
        {
            string mod = args.Length > 0 ? args[0] : "src/Watcher/Events/Mod";
            Assembly assembly = Assembly.LoadFrom(Path.Combine(mod, "Assemblies", "Watcher.Events.dll"));
            foreach (string file in Directory.GetFiles(Path.Combine(mod, "Languages", "English", "Keyed")))
                foreach (XElement text in XDocument.Load(file).Root.Elements())
                    Translator.Keyed[text.Name.LocalName] = text.Value;
            // Of the game's own defs, only the pawn kind that the mod binds by name.
            Def[] defs = { new PawnKindDef { defName = "GlowingRadroach" } };
            foreach (FieldInfo field in assembly.GetTypes().Where(t => t.IsDefined(typeof(DefOf))).SelectMany(t => t.GetFields()))
                field.SetValue(null, defs.First(d => d.defName == field.Name));
            string workerClass = XDocument.Load(Path.Combine(mod, "Defs", "IncidentDefs.xml")).Descendants("workerClass").First().Value;
            var worker = (IncidentWorker)Activator.CreateInstance(assembly.GetType(workerClass));

            var map = new Map(12, 12);
            var room = new Room { Temperature = 21f };
            room.stats[RoomStatDefOf.Cleanliness] = -3.2f;
            foreach (IntVec3 cell in map.AllCells.Where(c => c.x >= 2 && c.x <= 8 && c.z >= 2 && c.z <= 8))
            {
                room.Cells.Add(cell);
                map.areaManager.Home[cell] = true;
            }
            map.rooms.Add(room);
            GenSpawn.Spawn(new Thing { def = new ThingDef { defName = "Meal", ingestible = true } }, new IntVec3(3, 4), map, Rot4.Random);
            GenSpawn.Spawn(new Thing { def = new ThingDef { defName = "Meat", rottable = true } }, new IntVec3(7, 6), map, Rot4.Random);

            var parms = new IncidentParms { target = map };
            Console.WriteLine($"Room cleanliness {room.GetStat(RoomStatDefOf.Cleanliness)}, temperature {room.Temperature}");
            Console.WriteLine($"CanFireNow: {worker.CanFireNow(parms)}");
            Console.WriteLine($"TryExecute: {worker.TryExecute(parms)}");
            foreach (Pawn pawn in map.things.Values.SelectMany(things => things).OfType<Pawn>())
                Console.WriteLine($"Spawned {pawn.kindDef.defName} at {pawn.Position}, food level {pawn.needs.food.CurLevel:0.00}");
            foreach (var letter in Find.LetterStack.letters)
                Console.WriteLine($"Letter ({letter.def.defName}, at {letter.target.Position}): {letter.label}: {letter.text}");
            Console.WriteLine($"Forced normal speed signals: {Find.TickManager.slower.forcedNormalSpeedSignals}");
        }
    }
}
