using RimWorld;
using Verse;

namespace Watcher.Events
{
    /// <summary>The mod's pawn kinds, bound by the game by def name.</summary>
    [DefOf]
    public static class PawnKindDefOfLocal
    {
        public static PawnKindDef GlowingRadroach;
    }
}
