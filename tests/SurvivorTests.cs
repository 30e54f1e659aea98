/*
 * Checks plugin registration and per-form setup. It covers the survivors, entity states, sound
 * bank, hidden buff and meteor prefab added to content, and whether each form's health, damage,
 * armor and max ki scale with its multiplier. The config test launches the example as a separate
 * dotnet process, so each start reads its config from disk again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DBZUtils;
using R2API;
using RoR2;
using Xunit;

public class SurvivorTests
{
    [Fact]
    public void PluginLoadRegistersSurvivorsStatesSoundBankBuffAndMeteor()
    {
        var names = ContentAddition.survivorDefs.Select(s => Language.GetString(s.bodyPrefab.GetComponent<CharacterBody>().baseNameToken));
        // Subset asserts that the four form names are all among the registered survivor names, so
        // other survivors may also be registered.
        Assert.Subset(names.ToHashSet(), new[] { "Broly", "Broly (Wrath)", "Broly (SSJ)", "Broly (LSSJ)" }.ToHashSet());
        Assert.Subset(ContentAddition.entityStates.Select(t => t.Name).ToHashSet(), new[] { "Secondary", "SecondaryFire", "Special", "BaseSpecialAlt", "SpecialAltFire", "KiBlasts", "ExplosiveWave", "ExplosiveWaveFire" }.ToHashSet());
        Assert.NotEmpty(SoundAPI.SoundBanks.added);
        Assert.Contains(ContentAddition.buffDefs, b => b.name == "e" && b.isHidden);
        Assert.Contains(ContentAddition.projectilePrefabs, p => p.name == "BrolyBlasterMeteorProjectile");
    }

    [Theory]
    [InlineData("Broly", 1f, "DBZCharacterMain", "Powered Shell", "Super Explosive Wave")]
    [InlineData("Broly (Wrath)", 2f, "BasePowerupSpawnState", "Super Explosive Wave", "Gigantic Rage")]
    [InlineData("Broly (SSJ)", 3f, "BasePowerupSpawnState", "Spread Shot", "Gigantic Roar")]
    [InlineData("Broly (LSSJ)", 4f, "BasePowerupSpawnState", "Gigantic Roar", "Blast Meteor")]
    public void EachFormSpawnsWithTheStatsOfItsMultiplier(string name, float multiplier, string firstState, string secondary, string special)
    {
        Game.Play("spawn " + name);
        Assert.Equal(name + "Body", Game.Body.name);
        // For example, LSSJ with multiplier 4 expects 440 health, 48 damage, 80 armor and 4 max
        // ki.
        Assert.Equal(110f * multiplier, Game.Body.healthComponent.health);
        Assert.Equal(12f * multiplier, Game.Body.damage);
        Assert.Equal(20f * multiplier, Game.Body.armor);
        Assert.Equal(multiplier, Game.Body.GetComponent<KiBehaviour>().maxKiValue);
        Assert.Equal(firstState, Game.State("Body"));
        var skills = Game.Body.GetComponent<SkillLocator>();
        // Skill slots 0 to 3 are compared by display name, and only the secondary and special
        // differ between forms.
        Assert.Equal(new[] { "Gigantic Fury", secondary, "Ki Charge", special }, Enumerable.Range(0, 4).Select(i => Language.GetString(skills.GetSkillByIndex(i).skillDef.skillNameToken)));
        Assert.Equal(name == "Broly (LSSJ)", skills.passiveSkill.enabled);
        Assert.NotNull(Game.Body.GetComponent<ModelLocator>().modelTransform.Find("Punch"));
    }

    [Fact]
    public void ConfigFileIsWrittenWithDefaultsAndItsValuesAreWhatTheNextStartUses()
    {
        // A folder apart from Game's config path, so the first start writes the defaults from
        // scratch.
        var folder = Directory.CreateTempSubdirectory("broly-start").FullName;
        var first = Start(folder, "spawn Broly (SSJ)", "status");
        Assert.Contains("survivor Broly (SSJ) (Broly (SSJ)Body), hidden\n", first);
        Assert.Contains("health 330/330", first);
        var file = Path.Combine(folder, "BepInEx", "config", "Broly (SSJ)Body.cfg");
        var text = File.ReadAllText(file);
        Assert.Contains("## Hide in Character Select", text);
        // Raising the multiplier from 3 to 5 should give 550 health, 60 damage, 100 armor and ki 5
        // on the next start, and clearing Hidden drops ", hidden" from the survivor line. If
        // either replaced text is not found verbatim, the file stays unchanged and the asserts
        // fail.
        File.WriteAllText(file, text.Replace("Multiplier = 3", "Multiplier = 5").Replace("Hidden = True", "Hidden = False"));
        var next = Start(folder, "spawn Broly (SSJ)", "status");
        Assert.Contains("survivor Broly (SSJ) (Broly (SSJ)Body)\n", next);
        Assert.Contains("health 550/550, damage 60, armor 100, ki 5/5", next);
    }

    static string Start(string folder, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Example.dll") + "\"")
        {
            WorkingDirectory = folder,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        using (var example = Process.Start(start))
        {
            // Closing input lets the example reach end of input. Reading all output before
            // WaitForExit keeps a full output pipe from stalling the child.
            example.StandardInput.Write(string.Join("\n", commands) + "\n");
            example.StandardInput.Close();
            var output = example.StandardOutput.ReadToEnd();
            example.WaitForExit();
            return output;
        }
    }
}
