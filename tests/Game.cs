/*
 * Shared harness for the tests: it loads the plugin with its config in a new temporary folder,
 * drives the game by text commands, and returns what those commands wrote to the console. Play and
 * Capture swap the process-wide Console.Out for the length of one call, State and Enemy read live
 * game objects, and InOrder checks that log fragments appear in sequence.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx;
using RoR2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads the plugin once, as the example does, with its config files in a temporary folder, and plays example commands.
static class Game
{
    static Game()
    {
        // The config path is set before LoadPlugins so the plugin writes its config files into
        // this folder, and the GUID gives each run a folder of its own.
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "broly-tests-" + Guid.NewGuid().ToString("N"));
        Program.LoadPlugins();
    }

    public static CharacterBody Body => Program.master.GetBody();

    public static string Play(params string[] commands)
    {
        return Capture(() => Array.ForEach(commands, Program.Run));
    }

    public static string Capture(Action action)
    {
        // Console.Out is global, which is why the assembly attribute turns off parallel tests, and
        // the finally block restores it even if the action throws.
        var log = new StringWriter();
        var console = Console.Out;
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    public static string State(string machine) => EntityStateMachine.FindByCustomName(Body.gameObject, machine).state.GetType().Name;

    /// <summary>
    /// Last throws if no body is named Enemy.
    /// </summary>
    public static CharacterBody Enemy => UnityEngine.Object.FindObjectsOfType<CharacterBody>().Last(b => b.name == "Enemy");

    public static void InOrder(string log, params string[] parts)
    {
        var at = 0;
        foreach (var part in parts)
        {
            var found = log.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(found >= 0, "missing, or out of order: " + part + "\n" + log);
            // The search resumes after the previous match, so parts cannot overlap: in the log
            // "ab", the parts "ab" then "b" fail.
            at = found + part.Length;
        }
    }
}
