/*
 * Runs the mod's incident worker against a 20 x 20 stub map holding one room built by AddRoom, and
 * checks whether roaches come, how many, where, and what the worker logs, letters and signals. The
 * constructor creates the worker as the game would and replaces the static Find state, so letters
 * and speed signals from one test don't reach the next. Console output goes into log so
 * Log.Message lines can be asserted, and Dispose puts the console back.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RimWorld;
using Verse;
using Watcher.Events;
using Xunit;

namespace Watcher.Tests
{
    public class HungryRadroachTests : IDisposable
    {
        readonly TextWriter console = Console.Out;
        readonly StringWriter log = new StringWriter();
        readonly Map map = new Map(20, 20);
        readonly IncidentParms parms;
        readonly IncidentWorker worker;

        public HungryRadroachTests()
        {
            // As the game does: the worker comes from the workerClass of the mod's IncidentDef.
            string workerClass = XDocument.Load(Path.Combine(Programs.Root, "src/Watcher/Events/Mod/Defs/IncidentDefs.xml"))
                .Descendants("workerClass").First().Value;
            worker = (IncidentWorker)Activator.CreateInstance(typeof(PawnKindDefOfLocal).Assembly.GetType(workerClass));
            // Binds the DefOf field by hand, as the host does by def name, so each spawned pawn's
            // kind can be compared to it by reference.
            PawnKindDefOfLocal.GlowingRadroach = new PawnKindDef { defName = "GlowingRadroach" };
            Find.LetterStack = new LetterStack();
            Find.TickManager = new TickManager();
            parms = new IncidentParms { target = map };
            Console.SetOut(log);
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        /// <summary>
        /// Every pawn on the map, on any cell; the room's thing is not a Pawn, so it is left out.
        /// </summary>
        Pawn[] Roaches => map.things.Values.SelectMany(things => things).OfType<Pawn>().ToArray();

        // A 5 x 5 room from (5, 5) to (9, 9) with one thing, "food", "rottable" or "none" of those, at (7, 7).
        void AddRoom(float cleanliness, float temperature, bool home, string thing)
        {
            var room = new Room { Temperature = temperature };
            room.stats[RoomStatDefOf.Cleanliness] = cleanliness;
            room.Cells.AddRange(map.AllCells.Where(c => c.x >= 5 && c.x < 10 && c.z >= 5 && c.z < 10));
            room.Cells.ForEach(c => map.areaManager.Home[c] = home);
            map.rooms.Add(room);
            // With "none" the thing is neither ingestible nor rottable, so the room holds no food
            // of either kind.
            var def = new ThingDef { ingestible = thing == "food", rottable = thing == "rottable" };
            GenSpawn.Spawn(new Thing { def = def }, new IntVec3(7, 7), map, Rot4.Random);
        }

        [Theory]
        [InlineData(-1f, "food", 2, 2)]
        [InlineData(-3.2f, "food", 6, 6)] // 6.4 rounds to 6
        [InlineData(-9f, "rottable", 8, 12)] // 18 is capped at 8 to 12
        public void DirtyWarmHomeRoomWithFoodDrawsHungryRoaches(float cleanliness, string thing, int min, int max)
        {
            AddRoom(cleanliness, -9f, true, thing);
            Assert.True(worker.CanFireNow(parms));
            Assert.True(worker.TryExecute(parms));
            Assert.Contains($"Selected: location: (7, 7) with foodtype: {thing}", log.ToString());
            Pawn[] roaches = Roaches;
            Assert.InRange(roaches.Length, min, max);
            foreach (Pawn roach in roaches)
            {
                Assert.Same(PawnKindDefOfLocal.GlowingRadroach, roach.kindDef);
                Assert.Equal(0.30f, roach.needs.food.CurLevel);
                // A squared distance of at most 16 puts every roach within 4 cells of the food at
                // (7, 7); that can be outside the room, such as at (3, 7).
                Assert.InRange((roach.Position.x - 7) * (roach.Position.x - 7) + (roach.Position.z - 7) * (roach.Position.z - 7), 0, 16);
            }
            var letter = Assert.Single(Find.LetterStack.letters);
            // This class loads no Keyed strings, so Translate gives back the keys themselves as
            // title and text.
            Assert.Equal(("HungryRadroachTitle", "HungryRadroachText"), (letter.label, letter.text));
            Assert.Same(LetterDefOf.NegativeEvent, letter.def);
            Assert.Contains(letter.target, roaches);
            // The counter starts at zero because the constructor made a new TickManager, so this
            // is one signal from the single TryExecute.
            Assert.Equal(1, Find.TickManager.slower.forcedNormalSpeedSignals);
        }

        [Theory]
        [InlineData(-0.9f, 20f, true, "food", "Dirty rooms not found.")] // clean enough
        [InlineData(-3f, 20f, false, "food", "Dirty rooms not found.")] // outside the home area
        [InlineData(-3f, -10f, true, "food", "No ingestible found in rooms.")] // too cold
        [InlineData(-3f, 20f, true, "none", "No ingestible found in rooms.")] // nothing to eat
        public void NoRoachesWithoutADirtyWarmHomeRoomWithFood(float cleanliness, float temperature, bool home, string thing, string why)
        {
            AddRoom(cleanliness, temperature, home, thing);
            // Both calls must refuse, and the logged reason tells which check failed.
            Assert.False(worker.CanFireNow(parms));
            Assert.False(worker.TryExecute(parms));
            Assert.Contains(why, log.ToString());
            Assert.Empty(Roaches);
            Assert.Empty(Find.LetterStack.letters);
        }
    }
}
