/*
 * Checks the course the example scene builds: how connectors and holes alternate and join, which
 * hole comes first with and without the tutorial, test levels, moving on to the next hole,
 * restarts and coin values. Each test builds a fresh scene and runs one frame through Start or the
 * same steps by hand, then reads the LevelsManager that GolfScene exposes. AssertCourse is the
 * shared check of the course's shape, and Logged lets tests assert on logged messages without
 * letting them reach the console.
 */
using System;
using System.IO;
using System.Linq;
using QuickGolf;
using QuickGolf.Example;
using UnityEngine;
using Xunit;

// The stand-in engine keeps static state: the scene, Resources, PlayerPrefs and Social.Active.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Each test starts the example's scene through SceneContext and GameInstaller, as the game does.
    /// </summary>
    public class CourseTests
    {
        /// <summary>
        /// Build comes first, then the pref, then a single frame, and the course the tests read
        /// depends on the pref, so it has to be written before that frame; 0 starts on the tutorial
        /// and 1 skips it.
        /// </summary>
        private static LevelsManager Start(int isTutorialPassed = 0)
        {
            GolfScene.Build();
            PlayerPrefs.SetInt("IsTutorialPassed", isTutorialPassed);
            PlayerLoop.Frame(GolfScene.FrameTime);
            return GolfScene.Levels;
        }

        /// <summary>
        /// Connector, hole, connector... ending on a connector, each edge point meeting the next one's.
        /// </summary>
        private static void AssertCourse(LevelsManager levels, int count)
        {
            // With count 5, indices 0, 2 and 4 must be connectors and 1 and 3 holes, and the four
            // joins between neighbours are compared.
            var pieces = GolfScene.ActivePieces(levels);
            Assert.Equal(count, pieces.Count);
            for (int i = 0; i < pieces.Count; i++)
                Assert.Equal(i % 2 == 0 ? Level.LevelTypes.BetweenLevels : Level.LevelTypes.ForPlay, pieces[i].Type);
            for (int i = 1; i < pieces.Count; i++)
            {
                var left = pieces[i - 1].Level;
                var right = pieces[i].Level;
                // A join matches the first vertex of the left piece's right field to the second
                // vertex of the right piece's left field, both in world space and to three decimal
                // places; z is not compared.
                var end = left.FieldR.TransformPoint(left.MeshRVertices[0]);
                var start = right.FieldL.TransformPoint(right.MeshLVertices[1]);
                Assert.Equal(end.x, start.x, 3);
                Assert.Equal(end.y, start.y, 3);
            }
        }

        /// <summary>
        /// What Debug.Log and Debug.LogError write while action runs.
        /// </summary>
        internal static string Logged(Action action)
        {
            // Standard output and error share one writer, so both kinds of message end up in one
            // string in the order they were written.
            var log = new StringWriter();
            var (standardOutput, standardError) = (Console.Out, Console.Error);
            Console.SetOut(log);
            Console.SetError(log);
            try
            {
                action();
            }
            finally
            {
                // Restoring in finally puts the console back even when action throws, so later
                // tests still write to the real streams.
                Console.SetOut(standardOutput);
                Console.SetError(standardError);
            }
            return log.ToString();
        }

        [Fact]
        public void NewCourseChainsFivePiecesFromTheTutorialUntilItIsPassed()
        {
            // With the default of 0 the tutorial is the first hole, which is piece 1 right after
            // the opening connector, and its bottom sits at the camera's bottom edge.
            var levels = Start();
            AssertCourse(levels, 5);
            var tutorial = GolfScene.Settings.TutorialLevel.name;
            Assert.Equal(tutorial, levels.CurrentLevel.Name);
            Assert.Same(levels.CurrentLevel, GolfScene.ActivePieces(levels)[1].Level);
            Assert.Equal(GolfScene.CameraBottom, levels.CurrentLevel.ButtomY, 3);

            // The loop below asserts before each restart, so the course from Start plus 49
            // restarted courses are checked and the fiftieth restart goes unchecked.
            levels = Start(isTutorialPassed: 1);
            AssertCourse(levels, 5);
            Assert.Equal(GolfScene.CameraBottom, levels.CurrentLevel.ButtomY, 3);
            // The first hole is drawn at random, so several new games are drawn.
            for (int i = 0; i < 50; i++, levels.RestartNewGame())
                Assert.NotEqual(tutorial, levels.CurrentLevel.Name);
        }

        [Fact]
        public void LevelTestSpawnsATemplateOnceReplaysItAndReusesAPieceInTheScene()
        {
            GolfScene.Build();
            // Index 1 of the loaded level assets is a template that is not part of the scene, so
            // UseTestLevel has to spawn a copy of it.
            var template = Resources.LoadAll<Transform>("Levels")[1];
            GolfScene.UseTestLevel(template);
            PlayerLoop.Frame(GolfScene.FrameTime);
            var level = GolfScene.Levels.CurrentLevel;
            Assert.Equal(1, GolfScene.AllLevels.childCount);
            Assert.Same(GolfScene.AllLevels.GetChild(0), level.LevelTrans);
            Assert.Equal(template.name, level.Name);
            Assert.True(level.IsActive);
            Assert.Equal(GolfScene.CameraBottom, level.ButtomY, 3);

            // Disabling the flag first shows that LevelNext on a test level replays the same level
            // and enables its flag again instead of moving on.
            level.Flag.enabled = false;
            GolfScene.Levels.LevelNext();
            Assert.Same(level, GolfScene.Levels.CurrentLevel);
            Assert.True(level.Flag.enabled);

            // In a second fresh scene the piece is already instantiated at (30, 3, 0) and active,
            // so nothing is spawned, yet its bottom is still expected at the camera's bottom.
            GolfScene.Build();
            var piece = GameObject.Instantiate(Resources.LoadAll<Transform>("Levels")[1], new Vector3(30, 3, 0), Quaternion.identity);
            piece.gameObject.SetActive(true);
            GolfScene.UseTestLevel(piece);
            PlayerLoop.Frame(GolfScene.FrameTime);
            Assert.Equal(0, GolfScene.AllLevels.childCount);
            Assert.Same(piece, GolfScene.Levels.CurrentLevel.LevelTrans);
            Assert.Equal(GolfScene.CameraBottom, GolfScene.Levels.CurrentLevel.ButtomY, 3);
        }

        [Fact]
        public void LevelNextMovesToTheNearestHoleRecyclesBehindAndTopsUp()
        {
            var levels = Start();
            var before = GolfScene.ActivePieces(levels);
            // before[3] is the second hole of the five-piece course; the camera is moved onto it,
            // and pieces lying more than DistInactive to its left count as behind.
            var next = before[3].Level;
            GolfScene.Camera.transform.SetPosX(next.GetPos.x);
            var edge = next.GetPos.x - GolfScene.Settings.DistInactive;
            var kept = before.Where(p => p.Level.GetPos.x >= edge).ToList();
            // This makes sure at least one piece is behind the edge, so the recycling is really
            // exercised.
            Assert.True(kept.Count < before.Count);

            levels.LevelNext();

            Assert.Same(next, levels.CurrentLevel);
            // Pieces behind are deactivated, though the top-up may draw them again ahead.
            Assert.All(GolfScene.ActivePieces(levels), p => Assert.True(p.Level.GetPos.x >= edge));
            Assert.All(kept, p => Assert.True(p.Level.IsActive));
            // Seven alternating pieces hold three holes, the current one and exactly the two
            // counted ahead of it, so no hole behind it stays active.
            Assert.Equal(2, GolfScene.ActivePieces(levels).Count(p => p.Type == Level.LevelTypes.ForPlay && p.Level.GetPos.x > next.GetPos.x));
            AssertCourse(levels, 7);
        }

        [Fact]
        public void RestartLevelBringsCoinsAndFlagBackAndOnlyLogsANullLevel()
        {
            var levels = Start();
            var level = levels.CurrentLevel;
            level.Coins.ForEach(c => c.SetActive(false));
            level.Flag.enabled = false;

            levels.RestartLevel(level, true);

            // Coins are checked through the children of the level's Coins transform, so every coin
            // object in the scene must be active again.
            var coins = level.LevelTrans.Find("Coins");
            Assert.All(Enumerable.Range(0, coins.childCount), i => Assert.True(coins.GetChild(i).gameObject.activeSelf));
            Assert.True(level.Flag.enabled);
            // A null level must only log: an exception would escape Logged and fail the test.
            Assert.Contains("Restart level is NULL", Logged(() => levels.RestartLevel(null, true)));
        }

        [Fact]
        public void RestartNewGameBuildsANewCourseFromTheWholePool()
        {
            var levels = Start();
            for (int i = 0; i < 3; i++)
            {
                // The camera follows each new level, so three holes are passed before the restart.
                levels.LevelNext();
                GolfScene.Camera.transform.SetPosX(levels.CurrentLevel.GetPos.x);
            }

            levels.RestartNewGame();

            // After the restart the course is back to five pieces with the current level at index
            // 1, as after a fresh start.
            AssertCourse(levels, 5);
            Assert.Same(levels.CurrentLevel, GolfScene.ActivePieces(levels)[1].Level);
            Assert.Equal(GolfScene.CameraBottom, levels.CurrentLevel.ButtomY, 3);
        }

        [Fact]
        public void CoinsSetUpGivesEachActiveHoleOneValueInRange()
        {
            var levels = Start();
            // With 3 and 7, InRange accepts 3 through 6, so CoinMax itself is excluded and a value
            // of 7 fails.
            levels.CoinMin = 3;
            levels.CoinMax = 7;

            levels.CoinsSetUp();

            // All coins of one hole must share a single value, which Assert.Single over the
            // distinct values checks; connectors are skipped.
            foreach (var (level, _) in GolfScene.ActivePieces(levels).Where(p => p.Type == Level.LevelTypes.ForPlay))
                Assert.InRange(Assert.Single(level.Coins.Select(c => c.Value).Distinct()), 3, 6);
        }
    }
}
