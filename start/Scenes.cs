// The game's scenes and Resources prefabs, built in code with blank art: only the objects,
// components, names and field values that the scripts look up, find, load or read. Materials
// are plain materials with a colour; there are no meshes, textures or sound clips.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// Each builder makes new objects every time it runs. A scene built twice, or a prefab loaded
    /// many times, gets fresh objects and fresh materials, and only the colour values in kOrbColors
    /// are reused.
    /// </summary>
    public static class Scenes
    {
        /// <summary>The sun and orb colours: GameColors needs at least three.</summary>
        static readonly Color[] kOrbColors = { new Color(1, 0.3f, 0.3f), new Color(0.3f, 1, 0.4f), new Color(0.3f, 0.5f, 1) };

        /// <summary>Keeps every scene and prefab with the engine stand-in.</summary>
        public static void Register()
        {
            // Splash and Loader need nothing but their script, so each is one root object that
            // carries it; a null parent leaves an object at the scene root.
            Engine.AddScene("Splash", () => Object(null, "Splash", typeof(Splash)));
            Engine.AddScene("Loader", () => Object(null, "Loader", typeof(Loader)));
            Engine.AddScene("Mode", BuildMode);
            Engine.AddScene("Game", BuildGame);

            // Prefab keys are Resources paths, and the root object is named after the last part of
            // its path, as "Default" is under "Sphere/Default".
            Engine.AddPrefab("Sphere/Default", BuildSphere);
            Engine.AddPrefab("Orbit/Infinity", BuildOrbit);
            // A foreach variable is fresh on every pass, so each lambda captures its own name and
            // each Fx prefab is built with that name.
            foreach (string fx in new[] { "Sparkle", "PlayerColor", "SphereBirth", "SphereAbsorb", "SphereRing",
                                          "SphereDeathChunk", "PlayerDeathChunk", "PlayerDeathRing", "PlayerDeathSparks" })
                Engine.AddPrefab("Fx/" + fx, () => Particles(null, fx));

            // The stat's mKey matches its path and its object name. Also sets the field inside the
            // lambda and hands the component on, so the lambda can still return its gameObject.
            Engine.AddPrefab("Stats/IsTutorialFinished", () => Object(null, "IsTutorialFinished", typeof(NoStatBool)).GetComponent<NoStatBool>().Also(s => s.mKey = "IsTutorialFinished").gameObject);
            foreach (string key in new[] { "HighScoreZen", "HighScoreInsanity", "PlayCount" })
                Engine.AddPrefab("Stats/" + key, () => Object(null, key, typeof(NoStatInt)).GetComponent<NoStatInt>().Also(s => s.mKey = key).gameObject);
        }

        /// <summary>
        /// Runs the action on the value and returns that same value, so a field can be set in the
        /// middle of an expression.
        /// </summary>
        static T Also<T>(this T value, Action<T> action) { action(value); return value; }

        /// <summary>
        /// With worldPositionStays false, a new object keeps its identity local transform, so it
        /// sits at its parent's origin.
        /// </summary>
        static GameObject Object(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>
        /// Makes a new material on every call, so two objects share a material only if they are
        /// handed the same reference.
        /// </summary>
        static Material Mat(Color color) => new Material(Shader.Find("Unlit/Color")) { name = "Blank", color = color };

        /// <summary>
        /// The white material gives the renderer something to copy when its material property is
        /// first read; with no material, that property gives null.
        /// </summary>
        static GameObject Renderer<T>(Transform parent, string name) where T : Renderer
        {
            GameObject go = Object(parent, name, typeof(T));
            go.GetComponent<T>().sharedMaterial = Mat(Color.white);
            return go;
        }

        static GameObject Particles(Transform parent, string name)
        {
            GameObject go = Renderer<ParticleSystemRenderer>(parent, name);
            go.AddComponent<ParticleSystem>();
            return go;
        }

        /// <summary>
        /// Every button is a RectTransform with NoButtonEvents, and its name is all that tells it
        /// apart from the others.
        /// </summary>
        static GameObject Button(Transform canvas, string name) => Object(canvas, name, typeof(RectTransform), typeof(NoButtonEvents));

        static Text Label(Transform parent, string name) => Object(parent, name, typeof(RectTransform), typeof(Text)).GetComponent<Text>();

        static void BuildMode()
        {
            // Builds a root Mode object with a Canvas under it, and puts the Zen and Insanity
            // buttons 200 units above and below the canvas centre.
            Transform canvas = Object(Object(null, "Mode", typeof(Mode)).transform, "Canvas", typeof(RectTransform)).transform;
            Button(canvas, "ZenButton").transform.localPosition = new Vector3(0, 200, 0);
            Button(canvas, "InsanityButton").transform.localPosition = new Vector3(0, -200, 0);
        }

        static void BuildGame()
        {
            GameObject game = Object(null, "Game", typeof(Game), typeof(GameScore), typeof(GameColors), typeof(GameSpeeds), typeof(GameReload), typeof(GameQuit));
            // Each colour gets its own material of that colour, in the order of kOrbColors.
            game.GetComponent<GameColors>().mColorMats = Array.ConvertAll(kOrbColors, c => new GameColors.ColorMat { mColor = c, mMaterial = Mat(c) });

            Transform sound = Object(null, "Sound", typeof(NoSound)).transform;
            // Makes one child per sound name, each with an AudioSource that has no clip.
            foreach (string name in new[] { "Button", "PlayerActive", "PlayerDeactivate", "Point", "SphereBirth", "PlayerDeath" })
                Object(sound, name, typeof(AudioSource));

            GameObject hud = Object(null, "Hud", typeof(Hud), typeof(HudButtons), typeof(HudScore), typeof(HudMultiplier), typeof(HudTutorial));
            Transform canvas = Object(hud.transform, "Canvas", typeof(RectTransform)).transform;
            foreach (string name in new[] { "MoreGamesButton", "LeaderboardButton", "ShareButton", "PlayButton", "TapButton" })
                Button(canvas, name);
            var buttons = hud.GetComponent<HudButtons>();
            Transform zen = Button(canvas, "ZenButton").transform;
            // Each mode button gets White and Black Image children, which are handed straight to
            // HudButtons' fields.
            buttons.mZenWhiteButtonImage = Object(zen, "White", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            buttons.mZenBlackButtonImage = Object(zen, "Black", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            Transform insanity = Button(canvas, "InsanityButton").transform;
            buttons.mInsanityWhiteButtonImage = Object(insanity, "White", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            buttons.mInsanityBlackButtonImage = Object(insanity, "Black", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            foreach (string name in new[] { "ScoreText", "HighScoreText", "ScoreShareText", "MultiplierText" })
                Label(canvas, name);
            Transform tutorial = Object(canvas, "Tutorial", typeof(RectTransform)).transform;
            Label(tutorial, "Text0");
            Label(tutorial, "Text1");

            GameObject player = Object(null, "Player", typeof(Player), typeof(PlayerControl), typeof(PlayerVis), typeof(SphereCollider));
            // The player's collider is solid, with radius 1, while each sphere prefab's collider
            // is a trigger with the default radius of 0.5.
            player.GetComponent<SphereCollider>().radius = 1;
            Transform vis = Object(player.transform, "Vis").transform;
            Renderer<MeshRenderer>(vis, "Sphere");
            Renderer<MeshRenderer>(vis, "ColorRing");
            Renderer<MeshRenderer>(vis, "Halo");
            Object(vis, "HaloParticle", typeof(ParticleSystem));

            Object(null, "Fx", typeof(Fx), typeof(FxSphereParticles), typeof(FxPlayerParticles));

            GameObject camera = Object(null, "GameCamera", typeof(GameCamera), typeof(GameCameraShake));
            GameObject lens = Object(camera.transform, "Camera", typeof(Camera));
            // The MainCamera tag lets Camera.main find this lens. At z = -10 it faces the z = 0
            // plane where the orbit lies.
            lens.tag = "MainCamera";
            lens.transform.localPosition = new Vector3(0, 0, -10);

            Object(null, "LevelBuilder", typeof(LevelBuilder));
        }

        static GameObject BuildSphere()
        {
            GameObject sphere = Object(null, "Default", typeof(Sphere), typeof(SphereVis), typeof(SphereMover), typeof(SphereCollision), typeof(SphereFx), typeof(SphereCollider));
            sphere.GetComponent<SphereCollider>().isTrigger = true;
            Renderer<MeshRenderer>(Object(sphere.transform, "Vis").transform, "Mesh");
            Renderer<TrailRenderer>(sphere.transform, "Trail");
            Object(sphere.transform, "AudioSource", typeof(AudioSource));
            return sphere;
        }

        /// <summary>A figure eight through the origin, where the player sits, each rotation facing along it.</summary>
        static GameObject BuildOrbit()
        {
            GameObject orbit = Object(null, "Infinity", typeof(Orbit));
            var line = Object(orbit.transform, "Line", typeof(NoLine)).GetComponent<NoLine>();
            // Makes 97 samples; the last, at t = 2π, repeats the first, so the line closes on
            // itself.
            const int kSteps = 96;
            var points = new Vector3[kSteps + 1];
            var rotations = new Quaternion[kSteps + 1];
            for (int i = 0; i <= kSteps; i++)
            {
                float t = 2 * Mathf.PI * i / kSteps;
                // Traces a figure eight 10 units wide and 5 high: x = 5 sin t and y = 5 sin t cos
                // t. At i = 0, t = 0 gives the origin; at i = 24, t = π/2 gives (5, 0, 0), the
                // right tip.
                points[i] = new Vector3(5 * Mathf.Sin(t), 5 * Mathf.Sin(t) * Mathf.Cos(t), 0);
                // This is the derivative of the point, (5 cos t, 5 cos 2t). At t = 0 it is (5, 5),
                // so the path leaves the origin at 45°; at t = π/2 it is (0, -5), heading straight
                // down at the tip.
                Vector3 along = new Vector3(5 * Mathf.Cos(t), 5 * Mathf.Cos(2 * t), 0);
                // Forward runs along the path, and up points to -z, toward the camera.
                rotations[i] = Quaternion.LookRotation(along, Vector3.back);
            }
            line.points = points;
            line.rotations = rotations;
            return orbit;
        }
    }
}
