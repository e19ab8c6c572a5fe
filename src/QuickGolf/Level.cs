using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace QuickGolf
{
    /// <summary>
    /// Wraps one spawned course piece and reads its layout from its direct children: the ground's
    /// ends "FieldL" and "FieldR", and for play holes "BallPos", "Flag" and "Coins".
    /// </summary>
    public class Level
    {
        public enum LevelTypes
        {
            ForPlay,
            BetweenLevels
        }

        /// <summary>
        /// Wraps one coin object and the value it is worth.
        /// </summary>
        public class Coin
        {
            private readonly GameObject coin;

            public Coin(GameObject coin) => this.coin = coin;

            public int Value { get; private set; }

            public void SetActive(bool isActive) => coin.SetActive(isActive);
            public void SetValue(int value) => Value = value;
        }

        private readonly Transform ballPos;

        public Level(Transform level, LevelTypes levelType)
        {
            LevelTrans = level;
            FieldL = level.Find("FieldL");
            FieldR = level.Find("FieldR");
            MeshLVertices = FieldL.GetComponent<MeshFilter>().sharedMesh.vertices;
            MeshRVertices = FieldR.GetComponent<MeshFilter>().sharedMesh.vertices;
            ballPos = level.Find("BallPos");
            Flag = level.Find("Flag")?.GetComponent<Collider2D>();

            var coins = level.Find("Coins");
            for (int i = 0; i < (coins?.childCount ?? 0); i++)
                Coins.Add(new Coin(coins.GetChild(i).gameObject));
        }

        #region Layout

        public Transform LevelTrans { get; }
        public Transform FieldL { get; }
        public Transform FieldR { get; }
        /// <summary>
        /// Local to FieldL: vertex 1 is its left edge point.
        /// </summary>
        public Vector3[] MeshLVertices { get; }
        /// <summary>
        /// Local to FieldR: vertex 0 is its right edge point.
        /// </summary>
        public Vector3[] MeshRVertices { get; }
        public Vector3 BallPos => ballPos.position;
        public Collider2D Flag { get; }
        public List<Coin> Coins { get; } = new List<Coin>();

        /// <summary>
        /// The lowest and highest world y of the piece's mesh vertices, read when asked since pieces
        /// move.
        /// </summary>
        public float ButtomY => VerticesY.Min();
        public float TopY => VerticesY.Max();

        private IEnumerable<float> VerticesY => LevelTrans.GetComponentsInChildren<MeshFilter>(true)
            .SelectMany(m => m.sharedMesh.vertices.Select(v => m.transform.TransformPoint(v).y));

        #endregion

        #region Placement

        public string Name => LevelTrans.name;
        public Vector3 GetPos => LevelTrans.position;
        public bool IsActive => LevelTrans.gameObject.activeSelf;

        public void SetPos2D(float x, float y) => LevelTrans.position = new Vector3(x, y, LevelTrans.position.z);
        public void SetPos3D(Vector3 pos) => LevelTrans.position = pos;
        public void SetActive(bool isActive) => LevelTrans.gameObject.SetActive(isActive);

        #endregion
    }
}
