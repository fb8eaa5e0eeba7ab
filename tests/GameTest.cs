using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the start's own scenes and prefabs, driven by the start's commands frame by frame.
/// </summary>
public abstract class GameTest : EngineTest
{
    protected GameTest()
    {
        Game.sMode = Game.Mode.kZen;
        Start.Scenes.Register();
    }

    protected static void Run(string commands)
    {
        foreach (string line in commands.Split('\n')) Start.Program.Command(line);
    }

    protected static string scene => Engine.activeScene;

    protected static GameObject Shown(string name) =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);

    protected static string Text(string name) => Shown(name)?.GetComponent<Text>().text;

    protected static Player.ActiveInfo Sun()
    {
        var info = new Player.ActiveInfo();
        UnityEngine.Object.FindObjectOfType<Player>().RequestActiveInfo(ref info);
        return info;
    }

    protected static Color SunColor() => Sun().mColor;

    protected static Sphere[] Orbs() => UnityEngine.Object.FindObjectsOfType<Sphere>();

    protected static Color OrbColor(Sphere orb) => orb.transform.Find("Vis/Mesh").GetComponent<MeshRenderer>().sharedMaterial.color;

    /// <summary>
    /// A careful player: holds the tap button only while an orb of the sun's colour is on the sun
    /// and no other orb is near, until the condition holds (still holding, if it was) or the time runs out.
    /// </summary>
    protected static bool PlayCarefully(Func<bool> until, float seconds)
    {
        for (int frame = 0; frame < seconds * 30; frame++)
        {
            if (until()) break;
            bool holding = Sun().mIsActive;
            Color sun = SunColor();
            float match = float.MaxValue, other = float.MaxValue;
            foreach (Sphere orb in Orbs())
            {
                float d = orb.transform.position.magnitude;
                if (OrbColor(orb) == sun) match = Math.Min(match, d);
                else other = Math.Min(other, d);
            }
            if (!holding && match < 1.4f && other > 2.2f) Run("down TapButton");
            else if (holding && (other < 1.9f || match > 1.5f)) Run("up TapButton");
            Engine.Frame();
        }
        return until();
    }
}
