/*
 * Checks that the ManagerLoader built by a registered scene survives a second load of that scene,
 * and that the copy the reload builds removes itself, so the first one stays the only instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class EngineTests
    {
        [Fact]
        public void ManagerLoaderFirstCopyOutlivesASceneLoadAndALaterCopyDestroysItself()
        {
            TestGame.Fresh();
            SceneManager.RegisterBuilder("loader-test", () => new GameObject("Managers", typeof(ManagerLoader)));
            SceneManager.LoadScene("loader-test");
            Engine.Frame();
            ManagerLoader first = Object.FindObjectOfType<ManagerLoader>();
            Assert.NotNull(first);

            SceneManager.LoadScene("loader-test");
            // Two frames give the new copy time to start and remove itself before the count.
            Engine.Frames(2);

            ManagerLoader[] all = Object.FindObjectsOfType<ManagerLoader>();
            Assert.Single(all);
            Assert.Same(first, all[0]);
        }
    }
}
