using UnityEngine;
using Zenject;

namespace QuickGolf
{
    /// <summary>
    /// The scene's installer: binds the course settings and the ball, and LevelsManager as a single
    /// that Zenject initializes and ticks.
    /// </summary>
    public class GameInstaller : MonoInstaller
    {
        [SerializeField]
        private LevelsManager.Settings settings;
        [SerializeField]
        private Ball ball;

        public override void InstallBindings()
        {
            Container.BindInstance(settings);
            Container.BindInstance(ball);
            Container.BindInterfacesAndSelfTo<LevelsManager>().AsSingle();
        }
    }
}
