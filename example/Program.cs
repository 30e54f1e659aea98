// The host's part of the example: loads every [BepInPlugin] class of Broly.dll onto a GameObject, as BepInEx does,
// lists the registered survivors, then plays from commands read one a line (see README.md).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BepInEx;
using DBZUtils;
using R2API;
using RoR2;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Slot names in skill index order: press turns a name into its index with Array.IndexOf, which
    /// gives -1 for an unknown name, and Status labels skill i with slots[i].
    /// </summary>
    static readonly string[] slots = { "primary", "secondary", "utility", "special" };
    /// <summary>
    /// Holds every plugin component; Spawn spares it while clearing the stage, so the plugins
    /// outlive each new run.
    /// </summary>
    static GameObject loader;
    /// <summary>
    /// Null until the first spawn and replaced by each later one; Run reads the current body from
    /// it.
    /// </summary>
    public static CharacterMaster master;

    public static void Main()
    {
        // Runs before the survivor list is read, so survivors the plugins register are listed.
        LoadPlugins();
        foreach (var survivorDef in ContentAddition.survivorDefs)
        {
            var body = survivorDef.bodyPrefab.GetComponent<CharacterBody>();
            Console.WriteLine("survivor " + Language.GetString(body.baseNameToken) + " (" + body.name + ")" + (survivorDef.hidden ? ", hidden" : ""));
        }
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    public static void LoadPlugins()
    {
        loader = new GameObject("BepInEx");
        foreach (var type in Assembly.Load("Broly").GetTypes().Where(t => t.GetCustomAttribute<BepInPlugin>() != null))
        {
            loader.AddComponent(type);
        }
    }

    public static void Run(string line)
    {
        Console.WriteLine("> " + line);
        // Splits at the first space only: "enemy 100 5" gives the command "enemy" and the argument
        // "100 5", and a bare command gets an empty argument.
        var words = line.Trim().Split(new[] { ' ' }, 2);
        var argument = words.Length > 1 ? words[1] : "";
        var body = master ? master.GetBody() : null;
        // Only spawn and tick work without a body; every other command, unknown ones too, stops
        // here.
        if (words[0] != "spawn" && words[0] != "tick" && !body)
        {
            Console.WriteLine("spawn a survivor first");
            return;
        }
        switch (words[0])
        {
            case "spawn":
                Spawn(argument);
                break;
            case "enemy":
                // The first number is the enemy's health and the optional second is its distance
                // along the survivor's forward, 3 by default; a missing first number makes
                // float.Parse throw.
                var numbers = argument.Split(' ').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                var enemy = new GameObject("Enemy");
                enemy.transform.position = body.transform.position + body.transform.forward * (numbers.Length > 1 ? numbers[1] : 3f);
                // baseMaxHealth must be set before HealthComponent is added, since its Awake
                // copies the body's max health into health; the other order would leave the enemy
                // at 0.
                enemy.AddComponent<CharacterBody>().baseMaxHealth = numbers[0];
                enemy.AddComponent<HealthComponent>();
                Console.WriteLine("enemy with " + numbers[0] + " health at " + enemy.transform.position);
                break;
            case "press":
                if (!body.GetComponent<SkillLocator>().GetSkillByIndex(Array.IndexOf(slots, argument)).ExecuteIfReady())
                {
                    Console.WriteLine(argument + " is not ready");
                }
                break;
            case "switch":
                body.GetComponent<SkillSwitchBehaviour>().SwitchSkill();
                break;
            case "tick":
                // Calls Time.Step the given number of times; zero or a negative count does
                // nothing.
                for (var i = int.Parse(argument); i > 0; i--)
                {
                    Time.Step();
                }
                break;
            case "hit":
                body.healthComponent.TakeDamage(new DamageInfo { damage = float.Parse(argument, CultureInfo.InvariantCulture) });
                break;
            case "status":
                Status(body);
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    // A new run: the stage is cleared and the survivor's body is spawned from its SurvivorDef.
    static void Spawn(string name)
    {
        // Matches the display name that Main prints, not the object name; if two survivors share
        // it, FindLast takes the one added last.
        var survivorDef = ContentAddition.survivorDefs.FindLast(s => Language.GetString(s.bodyPrefab.GetComponent<CharacterBody>().baseNameToken) == name);
        if (!survivorDef)
        {
            Console.WriteLine("no survivor named " + name);
            return;
        }
        // Every GameObject but the plugin holder is destroyed, including the previous master and
        // body.
        foreach (var gameObject in Object.FindObjectsOfType<GameObject>().Where(g => g != loader))
        {
            Object.Destroy(gameObject);
        }
        master = new GameObject("PlayerMaster").AddComponent<CharacterMaster>();
        master.bodyPrefab = survivorDef.bodyPrefab;
        master.SpawnBody(Vector3.zero, Quaternion.identity);
    }

    static void Status(CharacterBody body)
    {
        var health = body.healthComponent;
        var ki = body.GetComponent<KiBehaviour>();
        var skillLocator = body.GetComponent<SkillLocator>();
        // Ki values are rounded to two decimals with a period, so 12.345 prints as 12.35, and the
        // powerup part shows only while hasPowerup is true.
        Console.WriteLine(body.name + ": health " + health.health + "/" + health.fullHealth + (health.alive ? "" : " (dead)") + ", damage " + body.damage + ", armor " + body.armor
            + ", ki " + ki.ki.ToString("0.##", CultureInfo.InvariantCulture) + "/" + ki.maxKiValue + (ki.hasPowerup ? ", powerup " + ki.powerup.ToString("0.##", CultureInfo.InvariantCulture) + "/1" : ""));
        Console.WriteLine("skills: " + string.Join(", ", slots.Select((slot, i) => slot + " " + Language.GetString(skillLocator.GetSkillByIndex(i).skillDef.skillNameToken))));
        Console.WriteLine("states: " + string.Join(", ", body.gameObject.GetComponents<EntityStateMachine>().Select(m => m.customName + " " + m.state.GetType().Name)));
        Console.WriteLine("buffs: " + string.Join(", ", body.activeBuffsList.Select(b => b.name)));
    }
}
