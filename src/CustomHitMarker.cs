/*
 * Spawns a small hit-marker mote and plays a one-shot sound when damage is dealt, by attaching
 * Harmony postfixes to DamageWorker.Apply and Thing.TakeDamage. The static constructor runs at
 * game startup and applies the patches. Both postfixes follow the same path. They skip
 * deterioration and rotting damage, mote-type victims, cells where motes should not spawn, and a
 * saturated mote counter. Otherwise they make a half-scale mote placed with random jitter around
 * the victim's draw position. The mod's defs are reached through the DefOf class at the end.
 */
using System;
using System.Reflection;
using Verse;
using Verse.Sound;
using RimWorld;
using Harmony;
using UnityEngine;

namespace CustomHitMarker
{
    [StaticConstructorOnStartup]
    public static class CustomHitMarker
    {
        static CustomHitMarker()
        {
            HarmonyInstance harmonyInstance = HarmonyInstance.Create("com.rimworld.Modmaker.CustomHitMarker");
            // PatchAll scans this assembly for HarmonyPatch attributes, so both patch classes
            // below are applied without being named here.
            harmonyInstance.PatchAll(Assembly.GetExecutingAssembly());
        }
    }

    [HarmonyPatch(typeof(DamageWorker))]
    [HarmonyPatch("Apply")]
    public static class DamageWorkerApplyPatch
    {
        [HarmonyPostfix]
        private static void Postfix(DamageInfo dinfo, Thing victim)
        {
            if (dinfo.Def != DamageDefOf.Deterioration && dinfo.Def != DamageDefOf.Rotting && victim.Position.ShouldSpawnMotesAt(victim.Map) && !victim.Map.moteCounter.SaturatedLowPriority && victim.def.category != ThingCategory.Mote)
            {
                MoteThrown moteThrown = (MoteThrown)(ThingMaker.MakeThing(DRCHM_ThingDefOf.DRCHM_Hitmarker, null));
                moteThrown.Scale = 0.5f;
                System.Random rnd = new System.Random();
                // Next has an exclusive upper bound, so each offset is an integer from -5 to 5.
                // Scaled by 0.1 below, this moves the mote at most half a cell on each axis; for
                // example, a draw of 3 gives +0.3.
                float rdmX = rnd.Next(-5, 6);
                float rdmZ = rnd.Next(-5, 6);

                Vector3 exactPosition = victim.DrawPos;
                exactPosition.x += rdmX * 0.1f;
                exactPosition.z += rdmZ * 0.1f;

                moteThrown.exactPosition = exactPosition;
                GenSpawn.Spawn(moteThrown, victim.Position, victim.Map);
                DRCHM_ThingDefOf.DRCHM_Hitmarker_Sound.PlayOneShot(new TargetInfo(victim.Position, victim.Map));
            }
        }

    }

    [HarmonyPatch(typeof(Thing))]
    [HarmonyPatch("TakeDamage")]
    public static class ThingTakeDamagePatch
    {
        [HarmonyPostfix]
        private static void Postfix(DamageInfo dinfo, Thing __instance)
        {
            // Unlike the Apply postfix, this one also excludes mining damage.
            if (dinfo.Def != DamageDefOf.Mining && dinfo.Def != DamageDefOf.Deterioration && dinfo.Def != DamageDefOf.Rotting && __instance.Position.ShouldSpawnMotesAt(__instance.Map) && !__instance.Map.moteCounter.SaturatedLowPriority && __instance.def.category != ThingCategory.Mote)
            {
                MoteThrown moteThrown = (MoteThrown)(ThingMaker.MakeThing(DRCHM_ThingDefOf.DRCHM_Hitmarker, null));
                moteThrown.Scale = 0.5f;
                System.Random rnd = new System.Random();
                float rdmX = rnd.Next(-5, 6);
                float rdmZ = rnd.Next(-5, 6);

                Vector3 exactPosition = __instance.DrawPos;
                exactPosition.x += rdmX * 0.1f;
                exactPosition.z += rdmZ * 0.1f;

                moteThrown.exactPosition = exactPosition;

                GenSpawn.Spawn(moteThrown, __instance.Position, __instance.Map);
                DRCHM_ThingDefOf.DRCHM_Hitmarker_Sound.PlayOneShot(new TargetInfo(__instance.Position, __instance.Map));
            }
        }
    }

    /// <summary>
    /// The game fills DefOf fields from loaded defs whose names match the field names, so these
    /// names must match the mod's def files.
    /// </summary>
    [DefOf]
    public static class DRCHM_ThingDefOf
    {
        public static ThingDef DRCHM_Hitmarker;
        public static SoundDef DRCHM_Hitmarker_Sound;
    }
}
