using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads a fresh scene, plays commands as a player would, and quits.
/// </summary>
public abstract class Game : IDisposable
{
    private readonly StringWriter _output = new StringWriter();
    private readonly HashSet<string> _down = new HashSet<string>();

    protected Game()
    {
        Host.Out = _output;
        Scene.Load();
        // Hazards come at random; only the hazard tests let them.
        EnemySpawnManager.Instance.IsSpawningEnabled = false;
    }

    public void Dispose()
    {
        Host.Quit();
        Host.Out = Console.Out;
        Assert.DoesNotContain("Exception", Log);
    }

    protected string Log => _output.ToString();

    protected static ClimberController Climber => UnityEngine.Object.FindFirstObjectByType<ClimberController>();
    protected static StaminaSystem Stamina => StaminaSystem.Instance;
    protected static PlayerItemController Items => UnityEngine.Object.FindFirstObjectByType<PlayerItemController>();

    protected static T Private<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    protected static int Count(string text, string part) => text.Split(part).Length - 1;

    protected void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            if (command.StartsWith("press ")) _down.Add(command.Substring(6));
            if (command.StartsWith("release ")) _down.Remove(command.Substring(8));
            Host.Command(command);
        }
    }

    protected void Mouse(Vector2 world)
    {
        Run(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", 960 + 108 * world.x, 540 + 108 * world.y), "wait 1");
    }

    protected static GameObject Element(string name) => MountainMapManager.Instance.MapElements.First(e => e.name == name);

    /// <summary>
    /// Lets the hand go (or, resting, sets it aiming), points at the spot and presses.
    /// </summary>
    protected void Grab(string button, Func<Vector2> spot, int settle = 30)
    {
        if (_down.Contains(button)) Run("release " + button);
        HandController hand = button == "left" ? Climber.LeftHand : Climber.RightHand;
        if (!Climber.IsClimbing || hand.State == HandState.Resting) Run("press " + button, "release " + button);
        Mouse(spot());
        Run("press " + button, "wait " + settle);
    }

    protected void Grab(string button, string element, int settle = 30) => Grab(button, () => Element(element).transform.position, settle);

    /// <summary>
    /// Climbs hold by hold, each hand on its side, to the highest hold in reach, until done.
    /// </summary>
    protected void ClimbUntil(Func<bool> done)
    {
        for (int move = 0; move < 80 && !done(); move++)
        {
            string button = move % 2 == 0 ? "left" : "right";
            HandController hand = move % 2 == 0 ? Climber.LeftHand : Climber.RightHand;
            // Letting go first lets the other hand pull the body up, which brings the next hold into reach.
            if (Climber.IsClimbing && _down.Contains(button)) Run("release " + button, "wait 15");
            GameObject hold = MountainMapManager.Instance.MapElements
                .Where(e => e.GetComponent<Grip>() != null && (e.transform.position.x < 0) == hand.IsLeftHand)
                .Where(e => Vector2.Distance(e.transform.position, hand.Shoulder.position) < 1.9f)
                .OrderBy(e => e.transform.position.y).LastOrDefault();
            if (hold != null) Grab(button, hold.name);
            Run("wait 10");
        }
    }
}
