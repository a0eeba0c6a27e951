// Stand-in for the game's incident framework (namespace RimWorld), only what the mod calls.
using System;
using Verse;

namespace RimWorld
{
    /// <summary>Marks a class whose static def fields the host binds by def name.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DefOf : Attribute
    {
    }

    public class RoomStatDef : Def
    {
    }

    public static class RoomStatDefOf
    {
        public static RoomStatDef Cleanliness = new RoomStatDef { defName = "Cleanliness" };
    }

    public static class LetterDefOf
    {
        public static LetterDef NegativeEvent = new LetterDef { defName = "NegativeEvent" };
    }

    public class IncidentParms
    {
        public object target;
    }

    public class IncidentWorker
    {
        public bool CanFireNow(IncidentParms parms) => CanFireNowSub(parms);

        public bool TryExecute(IncidentParms parms) => TryExecuteWorker(parms);

        protected virtual bool CanFireNowSub(IncidentParms parms) => true;

        protected virtual bool TryExecuteWorker(IncidentParms parms) => false;
    }
}
