/*
 * Builds a small golf course scene in code and drives it frame by frame through PlayerLoop,
 * printing what each step leaves. GolfScene.Build clears the global scene, fills the Resources
 * folders with hole and connector templates, and creates the camera, ball, settings, installer and
 * SceneContext. It sets private serialized fields by reflection. Nothing runs until the first
 * PlayerLoop.Frame, so anything set in Settings, such as the test level, has to come between Build
 * and that frame. Program then walks the course through LevelNext, a played-out hole and two
 * restarts, moving the camera before each frame. It ends with the achievement scripts against the
 * in-memory Play Games platform, a looping sound fading over frames, and the static event
 * delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DigitalRuby.RainMaker;
using GooglePlayGames;
using UnityEngine;
using Zenject;

namespace QuickGolf.Example
{
    /// <summary>
    /// Unity's part for the course: the scene and assets that the editor would hold. Holes dip into
    /// a cup below their ends; connectors don't, and climb or fall.
    /// </summary>
    public static class GolfScene
    {
        /// <summary>
        /// Seconds per frame, handed to PlayerLoop.Frame and so to Time.deltaTime; 0.02 s gives 50
        /// frames per second.
        /// </summary>
        public const float FrameTime = 0.02f;

        public static Camera Camera { get; private set; }
        public static Transform AllLevels { get; private set; }
        public static LevelsManager.Settings Settings { get; private set; }
        public static SceneContext Context { get; private set; }
        /// <summary>
        /// Resolved from the context's container on every read; GameInstaller binds LevelsManager
        /// AsSingle, so each read gives the same instance.
        /// </summary>
        public static LevelsManager Levels => Context.Container.Resolve<LevelsManager>();
        /// <summary>
        /// World y of viewport (0, 0); with the camera at y 0, orthographicSize 5 and the view 10
        /// high, this is 0 - 0.5 * 10 = -5.
        /// </summary>
        public static float CameraBottom => Camera.ViewportToWorldPoint(new Vector3(0, 0, Camera.nearClipPlane)).y;

        /// <summary>
        /// Begins a new scene with the course's assets and objects; it starts at the first frame.
        /// </summary>
        public static void Build()
        {
            // Wipes the scene, Resources folders, PlayerPrefs and active social platform, so a
            // second Build starts from nothing, not on top of the last scene.
            PlayerLoop.NewScene();
            // Eight hole templates, Hole0 to Hole7, in the order LoadAll returns them, so index 0
            // is Hole0 and index 1 is Hole1.
            for (int i = 0; i < 8; i++)
                Resources.Add("Levels", Hole("Hole" + i));
            // Twelve connectors, 4 wide, whose rise cycles by i % 4 through 1, 2, -1, -2; Btw5
            // rises 2 (5 % 4 = 1) and Btw7 falls 2 (7 % 4 = 3).
            for (int i = 0; i < 12; i++)
                Resources.Add("BtwLevels", Piece("Btw" + i, 4, new[] { 1, 2, -1, -2 }[i % 4], 2));

            Camera = new GameObject("Main Camera").AddComponent<Camera>();
            // With the default orthographicSize of 5, aspect 2 makes the view 10 high and 20 wide.
            Camera.aspect = 2;
            Camera.transform.position = new Vector3(0, 0, -10);
            AllLevels = new GameObject("AllLevels").transform;
            var pointToDown = new GameObject("PointToDown").transform;
            pointToDown.position = new Vector3(0, 1, 0);
            var ball = new GameObject("Ball").AddComponent<Ball>();

            // Each Serialize call needs the exact private field name; a wrong name makes GetField
            // return null, and SetValue on it throws.
            Settings = new LevelsManager.Settings();
            Serialize(Settings, "allLevels", AllLevels);
            // The template is a GameObject, so LoadAll<Transform> gives its Transform; index 0 is
            // Hole0.
            Serialize(Settings, "tutorialLevel", Resources.LoadAll<Transform>("Levels")[0]);
            Serialize(Settings, "distInactive", 5f);
            Serialize(Settings, "pointToDown", pointToDown);
            // The settings and ball reach LevelsManager only through this installer's bindings, so
            // it must be in Context.Installers before the first frame runs.
            var installer = new GameObject("GameInstaller").AddComponent<GameInstaller>();
            Serialize(installer, "settings", Settings);
            Serialize(installer, "ball", ball);
            Context = new GameObject("SceneContext").AddComponent<SceneContext>();
            Context.Installers.Add(installer);
        }

        /// <summary>
        /// Fills the settings for the level test mode, before the first frame starts the scene.
        /// </summary>
        public static void UseTestLevel(Transform testLevel)
        {
            // Settings is null until Build has run, so this works only between Build and the first
            // frame.
            Serialize(Settings, "isLevelTest", true);
            Serialize(Settings, "testLevel", testLevel);
        }

        /// <summary>
        /// Sets a [SerializeField] as Unity's serializer would.
        /// </summary>
        public static void Serialize(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>
        /// The active pieces of LevelsManager's pool, left to right.
        /// </summary>
        public static List<(Level Level, Level.LevelTypes Type)> ActivePieces(LevelsManager levels) =>
            Pool(levels, "playLvls", Level.LevelTypes.ForPlay).Concat(Pool(levels, "btwLvls", Level.LevelTypes.BetweenLevels))
                .Where(p => p.Level.IsActive).OrderBy(p => p.Level.GetPos.x).ToList();

        /// <summary>
        /// Reads a private List&lt;Level&gt; of LevelsManager by name and pairs each entry with the
        /// given type; a renamed field or another list type throws here.
        /// </summary>
        private static IEnumerable<(Level Level, Level.LevelTypes Type)> Pool(LevelsManager levels, string field, Level.LevelTypes type) =>
            ((List<Level>)typeof(LevelsManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(levels))
                .Select(level => (level, type));

        /// <summary>
        /// The achievement scripts with their IDs filled in as the inspector would, and the sign-in
        /// script when asked.
        /// </summary>
        public static GameObject AddAchievements(bool signIn)
        {
            // Only the sign-in script is added; its Start activates Play Games and signs in when
            // the next frame runs, not here.
            if (signIn) new GameObject("PlayGames").AddComponent<PlayGamesSignIn>();
            var achievements = new GameObject("Achievements");
            achievements.AddComponent<UnlockAchievementNew>().successID = "new_success";
            var unlockBI = achievements.AddComponent<UnlockAchievementBI>();
            unlockBI.successID = "bi_success";
            unlockBI.successIDInc = "bi_increment";
            var unlockTest = achievements.AddComponent<UnlockAchievementTest>();
            // Sets public fields successID1 to successID7 by name to condition_1 to condition_7; a
            // missing field of that name makes GetField null and SetValue throw.
            for (int i = 1; i <= 7; i++)
                typeof(UnlockAchievementTest).GetField("successID" + i).SetValue(unlockTest, "condition_" + i);
            unlockTest.eventType = UnlockAchievementTest.EventType.Condition;
            return achievements;
        }

        #region Assets

        /// <summary>
        /// Flat (rise 0) and 6 wide. The cup's low vertex, 2 below the pivot at x 3, makes a hole
        /// at y 0 report ButtomY -2. The ball starts at (1, 0.5), the flag collider sits at (5,
        /// 0.5), and the three coins land at x 2, 3 and 4 (Coins at 3, children at -1, 0, 1).
        /// </summary>
        private static GameObject Hole(string name)
        {
            var hole = Piece(name, 6, 0, 1);
            Child("Cup", hole, new Vector3(0, 0, 0)).AddComponent<MeshFilter>().sharedMesh =
                Mesh(new Vector3(1, 0, 0), new Vector3(3, -2, 0), new Vector3(5, 0, 0));
            Child("BallPos", hole, new Vector3(1, 0.5f, 0));
            Child("Flag", hole, new Vector3(5, 0.5f, 0)).AddComponent<Collider2D>();
            var coins = Child("Coins", hole, new Vector3(3, 0.5f, 0));
            for (int i = 0; i < 3; i++)
                Child("Coin" + i, coins, new Vector3(i - 1, 0, 0));
            return hole;
        }

        /// <summary>
        /// An inactive template whose ground runs from FieldL at its pivot to FieldR at (width,
        /// rise); the right field reaches depthR below its edge point.
        /// </summary>
        private static GameObject Piece(string name, float width, float rise, float depthR)
        {
            var piece = new GameObject(name);
            // Inactive, so PlayerLoop.Frame, GameObject.Find and active-only child searches skip
            // the template and everything under it.
            piece.SetActive(false);
            // Vertex 1, at the field's origin, is the left edge point; the field reaches 1 below
            // the pivot.
            Child("FieldL", piece, new Vector3(0, 0, 0)).AddComponent<MeshFilter>().sharedMesh =
                Mesh(new Vector3(1, 0, 0), new Vector3(0, 0, 0), new Vector3(0, -1, 0));
            // Vertex 0, at the field's origin, is the right edge point. Btw1 (rise 2, depth 2)
            // puts it at (4, 2), with the field reaching down to y 0.
            Child("FieldR", piece, new Vector3(width, rise, 0)).AddComponent<MeshFilter>().sharedMesh =
                Mesh(new Vector3(0, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, -depthR, 0));
            return piece;
        }

        /// <summary>
        /// The parent is set first because setting it keeps the world position; the localPosition
        /// set after it then becomes an offset from the parent.
        /// </summary>
        private static GameObject Child(string name, GameObject parent, Vector3 localPosition)
        {
            var child = new GameObject(name);
            child.transform.parent = parent.transform;
            child.transform.localPosition = localPosition;
            return child;
        }

        private static Mesh Mesh(params Vector3[] vertices) => new Mesh { vertices = vertices };

        #endregion
    }

    /// <summary>
    /// A script that plays a looping sound through LoopingAudioSource.
    /// </summary>
    public class LoopingAudioScript : MonoBehaviour
    {
        public LoopingAudioSource Audio { get; private set; }

        /// <summary>
        /// Audio is null until the first frame after the script is added runs Start; calling Audio
        /// before that throws.
        /// </summary>
        private void Start() => Audio = new LoopingAudioSource(this, new AudioClip());
        /// <summary>
        /// Hands every frame on to the source, which is where its volume changes between frames.
        /// </summary>
        private void Update() => Audio.Update();
    }

    /// <summary>
    /// Runs the scene's frames and calls the course as the game's own callers would.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Build has to run before the test-level branch, since UseTestLevel writes into the
            // Settings it creates.
            GolfScene.Build();
            if (args.Contains("test-level"))
            {
                LevelTest();
                return;
            }

            // The first frame starts the scene; GolfScene.Levels is read only after it.
            PlayerLoop.Frame(GolfScene.FrameTime);
            var levels = GolfScene.Levels;
            Print("New course", levels);

            // The coin bounds are set before CoinsSetUp, and the next Print shows the values it
            // gave each hole's coins.
            levels.CoinMin = 1;
            levels.CoinMax = 10;
            levels.CoinsSetUp();
            Print("Coins set up", levels);

            for (int i = 1; i <= 4; i++)
            {
                levels.LevelNext();
                // The camera goes to the new current level before the frame, so that frame's
                // Update calls see it there.
                GolfScene.Camera.transform.SetPosX(levels.CurrentLevel.GetPos.x);
                PlayerLoop.Frame(GolfScene.FrameTime);
                Print("Level next " + i, levels);
            }

            // Takes the current hole's coins and turns off its flag, then restarts that same level
            // with true, so the next Print shows what the restart put back.
            PlayOut(levels.CurrentLevel);
            levels.RestartLevel(levels.CurrentLevel, true);
            Print("Restart level", levels);

            levels.RestartNewGame();
            GolfScene.Camera.transform.SetPosX(levels.CurrentLevel.GetPos.x);
            PlayerLoop.Frame(GolfScene.FrameTime);
            Print("Restart new game", levels);

            Achievements();
            AudioAndHooks();
        }

        private static void Achievements()
        {
            var achievements = GolfScene.AddAchievements(signIn: true);
            // Saved before the next frame starts the achievement scripts, so their Start sees 500
            // coins and a best score of 20.
            PlayerPrefs.SetInt("CoinsCount", 500);
            PlayerPrefs.SetInt("BestLevelScore", 20);
            // Runs PlayGamesSignIn's Start, which activates the platform and signs in, so the
            // reports below are made by a signed-in user.
            PlayerLoop.Frame(GolfScene.FrameTime);
            achievements.GetComponent<UnlockAchievementNew>().AchievementOK();
            var unlockBI = achievements.GetComponent<UnlockAchievementBI>();
            unlockBI.AchievementOK();
            unlockBI.AchievementINCOK();
            unlockBI.AchievementINCOK();
            PlayerLoop.Frame(GolfScene.FrameTime);
            Console.WriteLine("Achievements kept");
            // Instance gives the platform activated by sign-in; keys are sorted so the printed
            // order does not depend on the dictionary.
            foreach (var kept in PlayGamesPlatform.Instance.Progress.OrderBy(k => k.Key))
                Console.WriteLine($"  {kept.Key}: {kept.Value}");
        }

        private static void AudioAndHooks()
        {
            var script = new GameObject("Rain").AddComponent<LoopingAudioScript>();
            // Runs the new script's Start, which creates Audio; Play would throw on null before
            // this frame.
            PlayerLoop.Frame(GolfScene.FrameTime);
            script.Audio.Play(1);
            // Three 0.25 s frames of fade-in, then fifteen of fade-out (3.75 s), printing volume
            // and isPlaying after each.
            Frames(script, "fade in", 0.25f, 0.25f, 0.25f);
            script.Audio.Stop();
            Frames(script, "fade out", Enumerable.Repeat(0.25f, 15).ToArray());

            // EarnCoins and LevelComplete are called directly as delegates, so the handlers are
            // added with += before the calls.
            MenuTestEvent.EarnCoins += coins => Console.WriteLine($"EarnCoins: {coins}");
            GameTestEvent.LevelComplete += isComplete => Console.WriteLine($"LevelComplete: {isComplete}");
            MenuTestEvent.EarnCoins(25);
            GameTestEvent.LevelComplete(true);
            MenuTestEvent.Gift();
            Console.WriteLine("Gift: invoked with nothing subscribed");
        }

        /// <summary>
        /// Steps one frame per given delta, so each printed volume is the one left after that
        /// frame's Update.
        /// </summary>
        private static void Frames(LoopingAudioScript script, string step, params float[] deltaTimes)
        {
            foreach (var deltaTime in deltaTimes)
            {
                PlayerLoop.Frame(deltaTime);
                Console.WriteLine($"Audio {step}: volume {script.Audio.AudioSource.volume:F3}, playing {script.Audio.AudioSource.isPlaying}");
            }
        }

        private static void LevelTest()
        {
            // Hole1 becomes the test level before the first frame, so the scene starts with it.
            GolfScene.UseTestLevel(Resources.LoadAll<Transform>("Levels")[1]);
            PlayerLoop.Frame(GolfScene.FrameTime);
            var level = GolfScene.Levels.CurrentLevel;
            // Prints the level's lowest world y next to the camera's bottom edge, so the two can
            // be compared directly.
            Console.WriteLine($"Test level {level.Name} at {level.GetPos}: bottom {level.ButtomY:F2}, camera bottom {GolfScene.CameraBottom:F2}");

            PlayOut(level);
            GolfScene.Levels.LevelNext();
            Print("Test level next", GolfScene.Levels);
        }

        /// <summary>
        /// What playing a hole out leaves: its coins taken and its flag reached.
        /// </summary>
        private static void PlayOut(Level level)
        {
            // Hides each coin and disables the flag collider, the state a finished hole leaves.
            foreach (var coin in level.Coins)
                coin.SetActive(false);
            level.Flag.enabled = false;
        }

        private static void Print(string step, LevelsManager levels)
        {
            Console.WriteLine(step);
            foreach (var (level, type) in GolfScene.ActivePieces(levels))
            {
                // Only play holes list coin values; connectors print none.
                var coins = type == Level.LevelTypes.ForPlay ? ", coins " + string.Join(" ", level.Coins.Select(c => c.Value)) : "";
                Console.WriteLine($"  {level.Name,-6} {type,-13} {level.GetPos}{coins}");
            }
            var current = levels.CurrentLevel;
            // The flag shows as on or off from its collider's enabled flag, which PlayOut turns
            // off.
            Console.WriteLine($"  current {current.Name}, checkpoint {levels.CurrentCheckPoint}, flag {(current.Flag.enabled ? "on" : "off")}");
        }
    }
}
