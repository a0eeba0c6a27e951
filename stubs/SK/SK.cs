// Stand-in for the SK library the mod imports, which can't be had here: it answers from the def.
using Verse;

namespace SK
{
    public static class ThingDefExtensions
    {
        public static bool isFood(this ThingDef def) => def.ingestible;

        public static bool isRottable(this ThingDef def) => def.rottable;
    }
}
