using UnityEngine;

namespace QuickGolf
{
    /// <summary>
    /// The golf ball.
    /// </summary>
    public class Ball : MonoBehaviour
    {
        public Transform TransBall => transform;
    }
}
