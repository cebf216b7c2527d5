/*
 * Runs hits through both the TakeDamage route and the DamageWorker.Apply route and checks the
 * console output: a mote and a sound at the hit cell, or nothing when a filter applies.
 */
using System;
using System.IO;
using RimWorld;
using Verse;
using Xunit;

public class HitMarkerTests
{
    /// <summary>
    /// Loads defs and assemblies from four folders above the test's working directory, once, before
    /// any test runs.
    /// </summary>
    static HitMarkerTests() => Host.Load("../../../..");

    static string Hit(DamageDef damage, bool viaApply, int x = 3, int motes = 0, ThingCategory category = 0)
    {
        var output = new StringWriter();
        Console.SetOut(output);
        var victim = new Thing { def = new() { category = category }, Position = new(x, 4), Map = new() { moteCounter = { count = motes } } };
        if (viaApply) new DamageWorker().Apply(new(damage), victim); else victim.TakeDamage(new(damage));
        return output.ToString();
    }

    [Theory, InlineData(false), InlineData(true)]
    public void HitMarksTheCellAndPlaysTheSound(bool viaApply) => Assert.Matches(
        @"^mote DRCHM_Hitmarker at \(3, 4\) drawn \((3\.\d|4\.0), (4\.\d|5\.0)\) scale 0\.5\s+sound DRCHM_Hitmarker_Sound at \(3, 4\)\s+$", Hit(null, viaApply));

    [Theory, InlineData(false), InlineData(true)]
    public void FiltersSkipTheirHits(bool viaApply)
    {
        // Mining is filtered only on the TakeDamage route, so it gives output only when the hit
        // goes through Apply.
        Assert.Equal(viaApply, Hit(DamageDefOf.Mining, viaApply) != "");
        Assert.Empty(Hit(DamageDefOf.Deterioration, viaApply) + Hit(DamageDefOf.Rotting, viaApply) + Hit(null, viaApply, x: -1)
            + Hit(null, viaApply, motes: 100) + Hit(null, viaApply, category: ThingCategory.Mote));
    }
}
