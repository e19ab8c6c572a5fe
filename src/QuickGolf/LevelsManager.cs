/*
 * Builds and recycles a side-scrolling golf course from pooled pieces. Play holes come from the
 * Levels resources folder and between pieces from BtwLevels; each is instantiated once and hidden.
 * Pieces are later activated, snapped edge to edge, and hidden again once the camera passes them.
 * Initialize fills both pools and calls RestartNewGame, which lays out four alternating pieces
 * through NewLvls. LevelNext advances currLvl and asks NewLvls for another batch, chained from
 * lvlLastActive, when fewer than two play holes lie ahead. A level test mode skips the pools and
 * reuses one configured hole.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using System;

namespace QuickGolf
{
    /// <summary>
    /// Through these Zenject interfaces Initialize runs once at startup and Tick every frame; Tick
    /// has no body.
    /// </summary>
    public class LevelsManager : IInitializable, ITickable
    {
        /// <summary>
        /// Filled by Zenject field injection; Initialize reads its z so each flag sits 0.2 units
        /// further along z than the ball.
        /// </summary>
        [Inject]
        private Ball ball;

        /// <summary>
        /// The hole the player is on; LevelNext replaces it only with an active play hole lying to
        /// its right.
        /// </summary>
        private Level currLvl;
        /// <summary>
        /// Last piece NewLvls placed, a between piece after a full batch; the next batch chains its
        /// first hole onto it.
        /// </summary>
        private Level lvlLastActive;

        Settings settings;
        public LevelsManager(Settings settings) => this.settings = settings;
        /// <summary>
        /// Serializable so the Unity inspector can fill it before it reaches the constructor.
        /// </summary>
        [System.Serializable]
        public class Settings
        {
            [SerializeField]
            private Transform allLevels;
            public Transform AllLevels => allLevels;

            [SerializeField, Space(10)]
            private bool isLevelTest;
            public bool IsLevelTest => isLevelTest;
            [SerializeField]
            private Transform testLevel;
            public Transform TestLevel => testLevel;

            [Space(10), SerializeField]
            private Transform tutorialLevel;
            public Transform TutorialLevel => tutorialLevel;
            [SerializeField]
            private bool useInGame;
            public bool UseTutLvlInGame => useInGame;

            /// <summary>
            /// How far left of the camera's x a piece's position may fall before CheckLevelActual
            /// hides it.
            /// </summary>
            [SerializeField, Space(10)]
            private float distInactive;
            public float DistInactive => distInactive;

            /// <summary>
            /// A between piece is accepted only if its right field lies below this point's y.
            /// </summary>
            [SerializeField]
            private Transform pointToDown;
            public Transform PointToDown => pointToDown;
        }

        #region Coin

        public int CoinMin { get; set; }
        public int CoinMax { get; set; }
        /// <summary>
        /// Drawn anew on each read; NewLvls and CoinsSetUp read it once per hole, so all coins of
        /// one hole share a value.
        /// </summary>
        private int RandomCoins => Tools.RandomInt(CoinMin, CoinMax);

        #endregion

        #region level

        /// <summary>
        /// Pools filled once in Initialize; pieces are reused by toggling IsActive, never
        /// destroyed.
        /// </summary>
        private List<Level> btwLvls = new List<Level>();
        private List<Level> playLvls = new List<Level>();
        private Level lvlTutorial;
        private Level lvlTest;

        #endregion

        #region Accessor

        public Level CurrentLevel { get => currLvl; }
        public Transform TestLevel => settings.TestLevel;
        public bool IsLevelTest => settings.IsLevelTest;
        public Vector3 CurrentCheckPoint => currLvl.BallPos;

        /// <summary>
        /// World point of the viewport's bottom-right (and, below, top-right) corner at the near
        /// plane; only y is used, as the screen's lower and upper bounds.
        /// </summary>
        private Vector3 RBCamPos => Camera.main.ViewportToWorldPoint(new Vector3(1, 0, Camera.main.nearClipPlane));
        private Vector3 RTCamPos => Camera.main.ViewportToWorldPoint(new Vector3(1, 1, Camera.main.nearClipPlane));

        #endregion

        #region Inits

        public void Initialize()
        {
            if (settings.IsLevelTest)
            {
                if (settings.TestLevel == null) Debug.LogError("TestLevel is null");

                // Reuses a scene object with the test hole's name if GameObject.Find returns one,
                // otherwise spawns a hidden copy under AllLevels.
                if (GameObject.Find(settings.TestLevel.name) == null)
                    currLvl = LevelSpawn(settings.TestLevel,
                        settings.AllLevels,
                        Level.LevelTypes.ForPlay);
                else
                    currLvl = new Level(settings.TestLevel, Level.LevelTypes.ForPlay);

                // Seats the hole's bottom on the screen bottom: with pivot y 0, ButtomY -3 and
                // camera bottom -5, the new y is -5 + 3 = -2.
                currLvl.SetPos2D(currLvl.GetPos.x, RBCamPos.y + (currLvl.GetPos.y - currLvl.ButtomY));
                currLvl.SetActive(true);


                lvlTest = currLvl;
                RestartLevel(lvlTest, true);
            }
            else if (!settings.IsLevelTest)
            {
                // The pools are built from Resources at runtime, so anything left under AllLevels
                // would be an extra object outside them.
                if (settings.AllLevels.childCount > 0) Debug.LogError("Please, remove unnecessary levels from 'AllLevels'");

                var arrLvlPlay = Resources.LoadAll<Transform>("Levels");
                var holderPlay = new GameObject("LevelsHolder").transform;
                holderPlay.parent = settings.AllLevels;
                playLvls = LevelsSpawn(arrLvlPlay, playLvls, holderPlay, Level.LevelTypes.ForPlay);
                foreach (var i in playLvls)
                {
                    RestartLevel(i, true);
                    // Matching by name works because LevelSpawn copies the prefab name onto each
                    // instance.
                    if (i.Name == settings.TutorialLevel.name)
                        lvlTutorial = i;
                        
                    if (i.Flag != null)
                        i.Flag.transform.position = new Vector3(i.Flag.transform.position.x, i.Flag.transform.position.y, ball.TransBall.position.z + 0.2f);
                }

                var arrLvlBetwLvls = Resources.LoadAll<Transform>("BtwLevels");
                var holderBtwLvls = new GameObject("BtwLvlsHolder").transform;
                holderBtwLvls.parent = settings.AllLevels;
                btwLvls = LevelsSpawn(arrLvlBetwLvls, btwLvls, holderBtwLvls, Level.LevelTypes.BetweenLevels);
                RestartLevel(lvlTutorial, true);
                // Hides everything and lays out the opening batch, which sets currLvl.
                RestartNewGame();
            }

        }

        /// <summary>
        /// Rerolls the coin value of every active hole; hidden holes get theirs when NewLvls places
        /// them.
        /// </summary>
        public void CoinsSetUp()
        {
            foreach (var i in playLvls)
                if (i.IsActive)
                    SetCoinsValue(i, RandomCoins);
        }

        #endregion

        #region Next

        public void Tick()
        {
        }

        /// <summary>
        /// Advances to the nearest active play hole to the right of the current one, first
        /// deactivating pieces behind the camera and topping up the course when fewer than two play
        /// holes lie ahead. The level test mode has no pools, so it restarts its one hole instead.
        /// </summary>
        public void LevelNext()
        {
            if (settings.IsLevelTest)
            {
                RestartLevel(lvlTest, true);
                return;
            }

            int activeMore = 0;

            Level lvlNxt = null;
            float distNearest = float.MaxValue;

            if (playLvls.Count == 0) Debug.LogError("playLvls.Count == 0");

            // Hides pieces the camera has passed, then counts the active holes ahead and keeps the
            // nearest one.
            foreach (var i in playLvls)
            {
                CheckLevelActual(i);

                if (i.IsActive && i.GetPos.x > currLvl.GetPos.x)
                {
                    activeMore++;

                    // With the current hole at x 0 and active holes at 30 and 60, the hole at 30
                    // wins; activeMore is 2, so no batch is added.
                    var dist = i.GetPos.x - currLvl.GetPos.x;
                    if (distNearest > dist)
                    {
                        distNearest = dist;
                        lvlNxt = i;
                    }
                }
            }

            foreach (var i in btwLvls)
            {
                CheckLevelActual(i);
            }

            // The new batch is placed after lvlNxt is chosen, so its holes cannot be picked in
            // this same call.
            if (activeMore < 2) NewLvls(false);

            // When nothing lies ahead, only an error is logged and currLvl stays unchanged.
            if (lvlNxt != null)
            {
                RestartLevel(lvlNxt, true);
                currLvl = lvlNxt;
            }
            else
            {
                Debug.LogError("lvlNearest is NUll");
            }


        }

        /// <summary>
        /// With isReActiveCoin false, coins already collected stay hidden; the flag component is
        /// re-enabled either way, and null coins or flags are only logged.
        /// </summary>
        public void RestartLevel(Level level, bool isReActiveCoin)
        {
            if (level != null)
            {
                if (isReActiveCoin)
                {
                    foreach (var i in level.Coins)
                    {
                        if (i != null) i.SetActive(true);
                        else Debug.LogError($"Restart level {level.Name} has NOT a coin");
                    }

                }

                if (level.Flag != null)
                {
                    level.Flag.enabled = true;
                }
                else Debug.LogError($"Restart level {level.Name} has NOT a flag");


            }
            else Debug.LogError($"Restart level is NULL");
        }

        public void RestartNewGame()
        {
            if (!settings.IsLevelTest)
            {
                // Resets coins on every hole before hiding it, so reused holes start full.
                foreach (var i in playLvls)
                {
                    RestartLevel(i, true);
                    if (i.IsActive) i.SetActive(false);
                }

                foreach (var i in btwLvls)
                {
                    if (i.IsActive) i.SetActive(false);
                }

                // Four pieces: play, between, play, between; the first is the tutorial until it is
                // passed.
                var lvls = NewLvls(true);
                currLvl = lvls[0];

                var btwFirst = FindNonActive(Level.LevelTypes.BetweenLevels);
                // Starting 10 units left of the first hole makes Match treat it as the left
                // neighbour and join it to that hole's left edge.
                btwFirst.SetPos2D(lvls[0].GetPos.x - 10, btwFirst.GetPos.y);
                Match(lvls[0], btwFirst);
                btwFirst.SetActive(true);
            }
            else
            {
                RestartLevel(lvlTest, true);
            }
        }

        #endregion

        #region Active

        private List<Level> NewLvls(bool isFirstLvl)
        {
            var lvlsNew = new List<Level>();

            // Even i gives a play hole and odd i a between piece, each chained onto the piece
            // placed just before it.
            for (int i = 0; i < 4; i++)
            {
                Level lvl = null;
                if (!Tools.IsOdd(i)) //play lvl
                {
                    if (i == 0) //if first lvl
                    {
                        if (isFirstLvl)
                        {
                            // Until the tutorial is passed the first hole is always the tutorial
                            // hole; after that it is a random inactive hole, the tutorial only with
                            // UseTutLvlInGame.
                            if (!PrefsCenter.IsTutorialPassed) lvl = lvlTutorial;
                            if (PrefsCenter.IsTutorialPassed) lvl = FindNonActive(Level.LevelTypes.ForPlay);

                            // Only y changes here, so the opening hole keeps its prefab x and sits
                            // on the screen bottom.
                            lvl.SetPos2D(lvl.GetPos.x, RBCamPos.y + (lvl.GetPos.y - lvl.ButtomY));
                        }
                        else lvl = FindProperLvl(lvlLastActive, Level.LevelTypes.ForPlay);
                    }
                    else lvl = FindProperLvl(lvlsNew[i - 1], Level.LevelTypes.ForPlay);

                    if (lvl != null) SetCoinsValue(lvl, RandomCoins);
                }
                else //btw lvl
                {
                    lvl = FindProperLvl(lvlsNew[i - 1], Level.LevelTypes.BetweenLevels);

                    if (lvl == null) Debug.LogError($"ilv between is {"NULL".StrColored(DebugColors.red)}");
                }

                lvl.SetActive(true);
                lvlsNew.Add(lvl);
                // Updated every pass, so after the loop it holds the fourth piece.
                lvlLastActive = lvlsNew[lvlsNew.Count - 1];
            }
            return lvlsNew;
        }

        /// <summary>
        /// Moves lvlAdj so the facing edge vertex of its field mesh lands on the facing edge
        /// vertex of lvlStatic; lvlStatic itself never moves.
        /// </summary>
        private void Match(Level lvlStatic, Level lvlAdj)
        {
            // Which side touches depends only on the current x order, so callers first place
            // lvlAdj on the intended side.
            bool isStaticLvlLeft = lvlStatic.GetPos.x < lvlAdj.GetPos.x;

            int idStaticSide = 0, idAdjSide = 0;

            Transform fieldStatic = null;
            Vector3[] sideV3Static = null;

            Transform fieldDynamic = null;
            Vector3[] sideV3Dynamic = null;


            // Static on the left: vertex 0 of its right field meets vertex 1 of lvlAdj's left
            // field; the other case mirrors the indices.
            if (isStaticLvlLeft)
            {
                idStaticSide = 0;
                idAdjSide = 1;

                fieldStatic = lvlStatic.FieldR;
                sideV3Static = lvlStatic.MeshRVertices;

                fieldDynamic = lvlAdj.FieldL;
                sideV3Dynamic = lvlAdj.MeshLVertices;

            }
            else
            {
                idStaticSide = 1;
                idAdjSide = 0;

                fieldStatic = lvlStatic.FieldL;
                sideV3Static = lvlStatic.MeshLVertices;

                fieldDynamic = lvlAdj.FieldR;
                sideV3Dynamic = lvlAdj.MeshRVertices;

            }

            Vector3 nextPointAct = fieldStatic.TransformPoint(sideV3Static[idStaticSide]);
            Vector3 nextPointAdj = fieldDynamic.TransformPoint(sideV3Dynamic[idAdjSide]);

            // Offset between the two edge points in world space: a static point (5, 2, 0) and an
            // adjacent point (7, 1, 0) move lvlAdj by (-2, 1, 0).
            Vector3 nextNearestPos = nextPointAct - nextPointAdj;

            lvlAdj.SetPos3D(lvlAdj.GetPos + nextNearestPos);
        }

        private void CheckLevelActual(Level lvl)
        {
            var camPosX = Camera.main.transform.position.x;
            // With the camera at x 20 and DistInactive 12, every piece whose x is below 8 is
            // hidden.
            if (camPosX - settings.DistInactive > lvl.GetPos.x)
            {
                lvl.SetActive(false);
            }
        }

        private Level FindProperLvl(Level lvlBfr, Level.LevelTypes lvlNeededType)
        {
            List<Level> arrLvls = null;
            if (lvlNeededType == Level.LevelTypes.BetweenLevels) arrLvls = btwLvls;
            else if (lvlNeededType == Level.LevelTypes.ForPlay) arrLvls = playLvls;

            var iterCntr = 0;
            var isEnough = false;
            Level lvlFind = null;

            while (!isEnough)
            {
                // Random draws with replacement; a draw that lands on an active piece only
                // advances iterCntr.
                var rnd = Tools.RandomInt(0, arrLvls.Count);
                lvlFind = arrLvls[rnd];

                if (!lvlFind.IsActive)
                {
                    // Starting 15 units to the right of lvlBfr makes Match attach the candidate to
                    // lvlBfr's right edge.
                    lvlFind.LevelTrans.SetPosX(lvlBfr.GetPos.x + 15);
                    Match(lvlBfr, lvlFind);

                    if (lvlNeededType == Level.LevelTypes.BetweenLevels)
                    {
                        // A fit needs the whole piece between the screen's bottom and top; between
                        // pieces also need their right field below PointToDown.
                        if (lvlFind.ButtomY > RBCamPos.y)
                        {
                            if (lvlFind.TopY < RTCamPos.y)
                            {
                                if (lvlFind.FieldR.position.y < settings.PointToDown.position.y)
                                {
                                    isEnough = true;
                                }
                            }
                        }
                    }
                    else if (lvlNeededType == Level.LevelTypes.ForPlay)
                    {
                        if (settings.UseTutLvlInGame)
                        {
                            if (lvlFind.ButtomY > RBCamPos.y)
                            {
                                if (lvlFind.TopY < RTCamPos.y)
                                {
                                    isEnough = true;
                                }
                            }
                        }
                        else
                        {
                            if (lvlFind.ButtomY > RBCamPos.y)
                            {
                                if (lvlFind.TopY < RTCamPos.y && lvlFind.Name != settings.TutorialLevel.name)
                                {
                                    isEnough = true;
                                }
                            }
                        }
                        // Once iterCntr exceeds 30 on a failed inactive draw, the search moves to
                        // the between pool, so a play slot can receive a between piece that gets
                        // no coin restart.
                        if (!isEnough && iterCntr > 30)
                        {
                            lvlNeededType = Level.LevelTypes.BetweenLevels;
                            arrLvls = btwLvls;
                        }
                    }
                }

                iterCntr++;
                // After more than 60 draws the last candidate is returned even if it is active or
                // failed the checks.
                if (iterCntr > 60)
                {
                    Debug.LogError($"Recycle more than 60 times in FindRightLvl: {lvlBfr.Name}");
                    break;
                }
            }

            if (lvlNeededType == Level.LevelTypes.ForPlay && lvlFind != null) RestartLevel(lvlFind, true);

            return lvlFind;
        }

        #endregion

        #region NonActive

        private List<Level> LevelsSpawn(Transform[] arr, List<Level> list2Add, Transform parent, Level.LevelTypes levelType)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                list2Add.Add(LevelSpawn(arr[i], parent, levelType));
            }
            return list2Add;
        }

        private Level LevelSpawn(Transform transLevel, Transform parent, Level.LevelTypes levelType)
        {
            // The copy keeps the prefab's world pose, and renaming drops the "(Clone)" suffix
            // Unity adds.
            var tr = GameObject.Instantiate(transLevel, transLevel.position, transLevel.rotation);
            tr.name = transLevel.name;
            tr.parent = parent;
            tr.gameObject.SetActive(false);
            // Local y is zeroed under the holder; placement code sets the final height later.
            tr.localPosition = new Vector3(tr.localPosition.x, 0, tr.localPosition.z);

            return new Level(tr, levelType);
        }

        /// <summary>
        /// Picks a random inactive piece of the given type, not the tutorial unless UseTutLvlInGame;
        /// after 50 failed retries it logs and returns a piece that may still be active.
        /// </summary>
        private Level FindNonActive(Level.LevelTypes lvlNeededType)
        {
            List<Level> arrLvls = null;
            if (lvlNeededType == Level.LevelTypes.BetweenLevels) arrLvls = btwLvls;
            else if (lvlNeededType == Level.LevelTypes.ForPlay) arrLvls = playLvls;

            // The first draw happens before the loop, which redraws only while the piece is active
            // or an excluded tutorial.
            var rnd = Tools.RandomInt(0, arrLvls.Count);
            var lvl = arrLvls[rnd];

            var iterCntr = 0;
            while (lvl.IsActive || (lvl == lvlTutorial && !settings.UseTutLvlInGame))
            {
                rnd = Tools.RandomInt(0, arrLvls.Count);
                lvl = arrLvls[rnd];

                iterCntr++;
                if (iterCntr > 50)
                {
                    Debug.LogError($"Recycle more than 50 times to find Active level type: {lvlNeededType}");
                    break;
                }
            }

            return lvl;

        }

        #endregion

        #region Coin

        /// <summary>
        /// Null entries in Coins are skipped silently here, while RestartLevel logs them.
        /// </summary>
        private void SetCoinsValue(Level lvl, int coinValue)
        {
            foreach (Level.Coin i in lvl.Coins)
                if (i != null) i.SetValue(coinValue);
        }

        #endregion

    }
}
