// A plain stand-in for the game and Unity; Harmony 1.x is handed on to Lib.Harmony 2.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.Serialization;
using RimWorld;
using UnityEngine;
using Verse;

namespace UnityEngine { public record struct Vector3(float x, float z); }

namespace Harmony
{
public class HarmonyInstance(string id) : HarmonyLib.Harmony(id) { public static HarmonyInstance Create(string id) => new(id); }

public class HarmonyPatch : HarmonyLib.HarmonyPatch
{
    public HarmonyPatch(Type type) : base(type) { }
    public HarmonyPatch(string methodName) : base(methodName) { }
}

public class HarmonyPostfix : HarmonyLib.HarmonyPostfix { }
}

namespace RimWorld
{
public class DefOf : Attribute { }
[DefOf] public static class DamageDefOf { public static DamageDef Deterioration, Rotting, Mining; }
}

namespace Verse.Sound
{
public static class SoundStarter
{
    /// <summary>
    /// Prints the def name and cell instead of playing the sound as RimWorld does.
    /// </summary>
    public static void PlayOneShot(this SoundDef def, TargetInfo info) => Console.WriteLine($"sound {def.defName} at {info.cell}");
}
}

namespace Verse
{
public class StaticConstructorOnStartup : Attribute { }
public class Def { public string defName; }
public class DamageDef : Def { }
public class SoundDef : Def { }
public enum ThingCategory { None, Mote }
public class ThingDef : Def { public string thingClass; public ThingCategory category; }
public record struct DamageInfo(DamageDef Def);
public record struct IntVec3(int x, int z) { public override string ToString() => $"({x}, {z})"; }
public record struct TargetInfo(IntVec3 cell, Map map);
public class MoteCounter { public int count; public bool SaturatedLowPriority => count >= 100; }
public class Map { public MoteCounter moteCounter = new(); }
public class MoteThrown : Thing { public float Scale; public Vector3 exactPosition; }

public class Thing
{
    public ThingDef def;
    public IntVec3 Position;
    public Map Map;
    public Vector3 DrawPos => new(Position.x + 0.5f, Position.z + 0.5f);
    /// <summary>
    /// Empty here; in RimWorld this applies the damage to the thing.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)] public void TakeDamage(DamageInfo dinfo) { }
}

/// <summary>
/// Apply is empty here, unlike RimWorld, where the worker applies the damage.
/// </summary>
public class DamageWorker { [MethodImpl(MethodImplOptions.NoInlining)] public void Apply(DamageInfo dinfo, Thing victim) { } }
/// <summary>
/// Ignores the map and treats only cells with both coordinates from 0 to 49 as visible.
/// </summary>
public static class GenView { public static bool ShouldSpawnMotesAt(this IntVec3 c, Map map) => (uint)c.x < 50 && (uint)c.z < 50; }

public static class ThingMaker
{
    public static Thing MakeThing(ThingDef def, ThingDef stuff)
    {
        var thing = (Thing)Activator.CreateInstance(Type.GetType("Verse." + def.thingClass));
        thing.def = def;
        return thing;
    }
}

public static class GenSpawn
{
    /// <summary>
    /// Only counts the mote and prints it, without placing it on the map as RimWorld does.
    /// </summary>
    public static void Spawn(MoteThrown mote, IntVec3 cell, Map map)
    {
        map.moteCounter.count++;
        Console.WriteLine($"mote {mote.def.defName} at {cell} drawn ({mote.exactPosition.x:0.0}, {mote.exactPosition.z:0.0}) scale {mote.Scale}");
    }
}

public static class Host
{
    static Dictionary<string, Def> defs;

    static Def Named(Type type, string name) => defs.TryGetValue(name, out var def) ? def
        : type == typeof(DamageDef) ? defs[name] = new DamageDef { defName = name } : null;

    public static void Load(string modFolder)
    {
        defs = Directory.GetFiles(modFolder + "/Defs").SelectMany(file => XDocument.Load(file).Root.Elements())
            .Select(def => (Def)new XmlSerializer(Type.GetType("Verse." + def.Name)).Deserialize(def.CreateReader()))
            .ToDictionary(def => def.defName);
        var types = Directory.GetFiles(modFolder + "/Assemblies", "*.dll").Select(Assembly.LoadFrom)
            .Append(typeof(Host).Assembly).SelectMany(assembly => assembly.GetTypes()).ToList();
        foreach (var field in types.Where(type => type.IsDefined(typeof(DefOf))).SelectMany(type => type.GetFields()))
            field.SetValue(null, Named(field.FieldType, field.Name));
        foreach (var type in types.Where(type => type.IsDefined(typeof(StaticConstructorOnStartup))))
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
    }

    static void Main()
    {
        Load(".");
        var map = new Map();
        while (Console.ReadLine() is string line)
        {
            var words = line.Split(' ');
            var dinfo = new DamageInfo((DamageDef)Named(typeof(DamageDef), words[0]));
            var victim = new Thing { def = new(), Position = new(int.Parse(words[1]), int.Parse(words[2])), Map = map };
            victim.TakeDamage(dinfo);
            new DamageWorker().Apply(dinfo, victim);
        }
    }
}
}
