using System.Linq;
using Runner.GameWorld.ObjectPool;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WorldRulesTests
    {
        [Fact]
        public void PooledCopiesAreReusedAfterRecycleAndOthersDestroyed()
        {
            GameObject coin = Engine.Prefab(() => new GameObject("Coin"));
            coin.CreatePool(2);
            GameObject first = coin.Spawn(), second = coin.Spawn(), third = coin.Spawn();
            Assert.True(first.activeSelf && second.activeSelf && third.activeSelf);
            Assert.Equal(3, new[] { first, second, third }.Distinct().Count());

            second.Recycle();
            Assert.False(second.activeSelf);
            Assert.Same(second, coin.Spawn());

            GameObject loose = new GameObject("Loose");
            loose.Recycle();
            Engine.Step();
            Assert.True(loose == null);
        }

        [Fact]
        public void RateBufferKeepsTheLatestWindow()
        {
            CircularBuffer<int> perSecond = new CircularBuffer<int>(3);
            foreach (int score in new[] { 1, 2, 3, 4, 5 })
            {
                perSecond.Enqueue(score);
            }
            Assert.Equal(new[] { 3, 4, 5 }, perSecond.ToArray());
            Assert.Equal(12, perSecond.Sum());
            perSecond.Clear();
            Assert.Equal(0, perSecond.Count);
        }
    }
}
