using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StepObjectTests : GameTest
    {
        static void Art(string path) =>
            Engine.Register(path, Sprite.Create(new Texture2D(4, 4) { name = path }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)));

        // a step caches its objects on Awake and resets them on OnEnable: the image follows the url back
        [Fact]
        public void CachedObjectGetsItsImageBack()
        {
            Art("cake/1_3/butter1");
            Art("cake/1_3/butter2");
            var butter = Build("Butter SpriteRenderer DynamicAsset GameObjectCache @1,2 url=cake/1_3/butter1.png");
            var image = butter.GetComponent<SpriteRenderer>();
            butter.GetComponent<GameObjectCache>().CacheData();
            Run(0.05f);
            Assert.Equal("cake/1_3/butter1", image.sprite.name);

            butter.GetComponent<DynamicAsset>().url = "cake/1_3/butter2.png";
            butter.transform.position = Vector3.zero;
            Run(0.05f);
            Assert.Equal("cake/1_3/butter2", image.sprite.name);

            butter.GetComponent<GameObjectCache>().ResetData();
            Run(0.05f);
            Assert.Equal("cake/1_3/butter1", image.sprite.name);
            Assert.Equal(new Vector3(1, 2), butter.transform.position);
        }
    }
}
