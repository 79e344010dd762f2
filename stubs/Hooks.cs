// Stand-in for the On.* hook events that MonoMod's HookGen makes from the game, and for the MonoMod
// namespaces. A hooked game member runs its chain: the hook added last first, each handed the next as
// orig, the member's own code last.
using System;

namespace On
{
    static class Chain
    {
        internal static TOrig Build<THook, TOrig>(THook hooks, TOrig own, Func<THook, TOrig, TOrig> wrap) where THook : Delegate
        {
            if (hooks != null) foreach (THook hook in hooks.GetInvocationList()) own = wrap(hook, own);
            return own;
        }
    }

    /// <summary>
    /// Only the members with an event in these classes can be hooked in this stub, and On.Menu and
    /// the MonoMod namespaces hold just a Placeholder class. MonoMod's HookGen makes hook events
    /// for the game's methods at large.
    /// </summary>
    public static class Player
    {
        public delegate void orig_Update(global::Player self, bool eu);
        public delegate void hook_Update(orig_Update orig, global::Player self, bool eu);
        public static event hook_Update Update;
        internal static orig_Update ChainUpdate(orig_Update own) => Chain.Build(Update, own, (h, o) => (s, eu) => h(o, s, eu));

        public delegate global::Player.ObjectGrabability orig_Grabability(global::Player self, global::PhysicalObject obj);
        public delegate global::Player.ObjectGrabability hook_Grabability(orig_Grabability orig, global::Player self, global::PhysicalObject obj);
        public static event hook_Grabability Grabability;
        internal static orig_Grabability ChainGrabability(orig_Grabability own) => Chain.Build(Grabability, own, (h, o) => (s, obj) => h(o, s, obj));
    }

    public static class RainWorldGame
    {
        public delegate void orig_ctor(global::RainWorldGame self, global::ProcessManager manager);
        public delegate void hook_ctor(orig_ctor orig, global::RainWorldGame self, global::ProcessManager manager);
        public static event hook_ctor ctor;
        internal static orig_ctor ChainCtor(orig_ctor own) => Chain.Build(ctor, own, (h, o) => (s, m) => h(o, s, m));
    }

    public static class RainWorld
    {
        public delegate void orig_OnModsInit(global::RainWorld self);
        public delegate void hook_OnModsInit(orig_OnModsInit orig, global::RainWorld self);
        public static event hook_OnModsInit OnModsInit;
        internal static orig_OnModsInit ChainOnModsInit(orig_OnModsInit own) => Chain.Build(OnModsInit, own, (h, o) => s => h(o, s));

        public delegate void orig_PostModsInit(global::RainWorld self);
        public delegate void hook_PostModsInit(orig_PostModsInit orig, global::RainWorld self);
        public static event hook_PostModsInit PostModsInit;
        internal static orig_PostModsInit ChainPostModsInit(orig_PostModsInit own) => Chain.Build(PostModsInit, own, (h, o) => s => h(o, s));
    }

    public static class AbstractPhysicalObject
    {
        public delegate void orig_Realize(global::AbstractPhysicalObject self);
        public delegate void hook_Realize(orig_Realize orig, global::AbstractPhysicalObject self);
        public static event hook_Realize Realize;
        internal static orig_Realize ChainRealize(orig_Realize own) => Chain.Build(Realize, own, (h, o) => s => h(o, s));
    }

    public static class SaveState
    {
        public delegate global::AbstractPhysicalObject orig_AbstractPhysicalObjectFromString(global::World world, string objString);
        public delegate global::AbstractPhysicalObject hook_AbstractPhysicalObjectFromString(orig_AbstractPhysicalObjectFromString orig, global::World world, string objString);
        public static event hook_AbstractPhysicalObjectFromString AbstractPhysicalObjectFromString;
        internal static orig_AbstractPhysicalObjectFromString ChainAbstractPhysicalObjectFromString(orig_AbstractPhysicalObjectFromString own) =>
            Chain.Build(AbstractPhysicalObjectFromString, own, (h, o) => (w, s) => h(o, w, s));
    }
}

namespace On.Menu { public static class Placeholder { } }
namespace MonoMod { public static class Placeholder { } }
namespace MonoMod.Cil { public static class Placeholder { } }
namespace MonoMod.RuntimeDetour { public static class Placeholder { } }
