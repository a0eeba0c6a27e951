/*
 * Spawns hungry glowing radroaches beside food in dirty home-area rooms. DirtyRooms gathers rooms
 * touching the Home area whose cleanliness is at or below minRoomCleanless. CellsWithFood then
 * scans those rooms, skipping any at or below minTemperature, and tags each position holding a
 * thing that passes isFood or isRottable. CanFireNowSub runs both scans only as a gate.
 * TryExecuteWorker repeats them, picks one tagged position at random, sizes the group from that
 * room's cleanliness, spawns the pawns with low food and sends a letter. The static fields are
 * shared tuning values read on every call.
 */
using RimWorld;
using SK;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace Watcher.Events
{
    public class IncidentWorker_HungryRadroach : IncidentWorker
    {
        /// <summary>
        /// Upper cap on group size, rolled again on each GenerateAnimals call, so the cap lands
        /// anywhere from 8 to 12.
        /// </summary>
        public static IntRange maxPawnCount = new IntRange(8, 12);

        /// <summary>
        /// Rooms at or below this temperature are skipped by CellsWithFood.
        /// </summary>
        public static int minTemperature = -10;

        /// <summary>
        /// DirtyRooms keeps a room only when its cleanliness is at or below this value.
        /// </summary>
        public static float minRoomCleanless = -1f;

        /// <summary>
        /// Allows the incident only when some dirty, warm enough room contains at least one
        /// qualifying thing.
        /// </summary>
        protected override bool CanFireNowSub(IncidentParms parms)
        {
            Map map = (Map)parms.target;
            Dictionary<Room, float> dirtyRooms = DirtyRooms(map, minRoomCleanless);
            if (dirtyRooms.EnumerableNullOrEmpty() || dirtyRooms.Count <= 0)
            {
                return false;
            }
            if (CellsWithFood(map, dirtyRooms).EnumerableNullOrEmpty())
            {
                return false;
            }

            return CellsWithFood(map, dirtyRooms).Count > 0;
        }

        protected override bool TryExecuteWorker(IncidentParms parms)
        {
            Map map = (Map)parms.target;
            Dictionary<Room, float> dirtyRooms = DirtyRooms(map, minRoomCleanless);
            if (dirtyRooms.EnumerableNullOrEmpty())
            {
                Log.Message("Dirty rooms not found.");
                return false;
            }
            Dictionary<IntVec3, string> dictionary = CellsWithFood(map, dirtyRooms);
            if (!dictionary.EnumerableNullOrEmpty() && dictionary.Count() > 0)
            {
                KeyValuePair<IntVec3, string> randomElement = dictionary.RandomElement();
                string foodType = randomElement.Value;
                IntVec3 spot = randomElement.Key;
                Log.Message($"Selected: location: {spot} with foodtype: {foodType}");
                PawnKindDef animalKind;
                if (!foodType.Equals("food"))
                {
                    animalKind = PawnKindDefOfLocal.GlowingRadroach;
                }
                else
                {
                    animalKind = PawnKindDefOfLocal.GlowingRadroach;
                }
                // If the spot has no room, the default of 1 gives an amount of 2. Dirtier rooms
                // give bigger groups: for example, -3.4 gives 6.8, which rounds to 7.
                float cleanliness = 1f;
                Room room = spot.GetRoom(map);
                if (room != null)
                {
                    cleanliness = room.GetStat(RoomStatDefOf.Cleanliness);
                }
                float amount = Mathf.Abs(cleanliness) * 2;
                List<Pawn> list = GenerateAnimals(animalKind, amount);
                for (int i = 0; i < list.Count; i++)
                {
                    Pawn pawn = list[i];
                    IntVec3 loc = CellFinder.RandomClosewalkCellNear(spot, map, 4);
                    // Each pawn gets its own random walkable cell within 4 cells of the spot, so
                    // the group spreads around the food.
                    GenSpawn.Spawn(pawn, loc, map, Rot4.Random);
                    if (pawn.needs.food != null)
                    {
                        // Starting the need at 0.30 leaves the pawns hungry as soon as they spawn.
                        pawn.needs.food.CurLevel = 0.30f;
                    }
                }
                // list[0] always exists because GenerateAnimals clamps the count to at least 1.
                Find.LetterStack.ReceiveLetter("HungryRadroachTitle".Translate(), "HungryRadroachText".Translate(), LetterDefOf.NegativeEvent, list[0]);
                // Asks the tick manager to drop briefly to normal speed so the player notices the
                // arrival.
                Find.TickManager.slower.SignalForceNormalSpeedShort();
                return true;
            }
            Log.Message("No ingestible found in rooms.");
            return false;
        }

        /// <summary>
        /// Keys are the positions of matching things, so a cell holding several items still appears
        /// once. That weights the random pick per cell, not per item.
        /// </summary>
        public Dictionary<IntVec3, string> CellsWithFood(Map map, Dictionary<Room, float> dirtyRooms)
        {
            Dictionary<IntVec3, string> dictionary = new Dictionary<IntVec3, string>();
            //search for rooms with unclean level
            foreach (KeyValuePair<Room, float> item in dirtyRooms)
            {
                Room room = item.Key;
                if (room == null || room.Temperature <= minTemperature)
                {
                    continue;
                }

                //moved through the cells of the room
                foreach (IntVec3 cell in room.Cells)
                {
                    //food search
                    IEnumerable<IntVec3> foodPositions = from i in cell.GetThingList(map)
                                                      where i.def.isFood()
                                                      select i.Position;
                    if (!foodPositions.EnumerableNullOrEmpty())
                    {
                        foreach (IntVec3 position in foodPositions)
                        {
                            if (!dictionary.ContainsKey(position))
                            {
                                dictionary.Add(position, "food");
                            }
                        }
                    }

                    // This runs after the food scan, and the ContainsKey check keeps an existing
                    // tag, so a position already tagged "food" is never retagged "rottable".
                    IEnumerable<IntVec3> rottablePositions = from i in cell.GetThingList(map)
                                                       where i.def.isRottable()
                                                       select i.Position;
                    if (rottablePositions.EnumerableNullOrEmpty())
                    {
                        continue;
                    }

                    foreach (IntVec3 position in rottablePositions)
                    {
                        if (!dictionary.ContainsKey(position))
                        {
                            dictionary.Add(position, "rottable");
                        }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns an empty dictionary for a null map or a map with no Home cells.
        /// </summary>
        public Dictionary<Room, float> DirtyRooms(Map map, float minCleanless)
        {
            Dictionary<Room, float> dictionary = new Dictionary<Room, float>();
            if (map != null)
            {
                // Walks every cell of the map and keeps only those inside the Home area.
                IEnumerable<IntVec3> homeCells = map.AllCells.Where((IntVec3 m) => m.InBounds(map) && map.areaManager.Home[m]);
                if (!homeCells.EnumerableNullOrEmpty())
                {
                    foreach (IntVec3 item in homeCells)
                    {
                        Room room = item.GetRoom(map);
                        // Many cells share one room, so the check makes each room's cleanliness
                        // read and stored once.
                        if (room != null && !dictionary.ContainsKey(room))
                        {
                            float stat = room.GetStat(RoomStatDefOf.Cleanliness);
                            if (stat <= minCleanless)
                            {
                                dictionary.Add(room, stat);
                            }
                        }
                    }
                }
            }
            return dictionary;
        }

        public static List<Pawn> GenerateAnimals(PawnKindDef animalKind, float amount)
        {
            // The amount rounds and is then clamped between 1 and the rolled cap: 0.4 rounds to 0
            // and becomes 1, while 16 is cut to the rolled cap of 8 to 12.
            int count = Mathf.Clamp(Mathf.RoundToInt(amount), 1, maxPawnCount.RandomInRange);
            List<Pawn> list = new List<Pawn>();
            for (int i = 0; i < count; i++)
            {
                PawnGenerationRequest request = new PawnGenerationRequest(animalKind);
                list.Add(PawnGenerator.GeneratePawn(request));
            }
            return list;
        }
    }

}
