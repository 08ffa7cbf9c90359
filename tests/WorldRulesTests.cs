/*
 * Checks three world rules. Pooled copies are reused after Recycle, while non-pooled objects are
 * destroyed. In a running game, read by reflection at marks in the typed script, the rider's x
 * stays within the lanes and its speed grows. A circular buffer keeps only its newest values.
 */
using System;
using System.Collections.Generic;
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
            // A pool created with 2 does not cap spawning: a third Spawn still gives a distinct
            // active copy.
            coin.CreatePool(2);
            GameObject first = coin.Spawn(), second = coin.Spawn(), third = coin.Spawn();
            Assert.True(first.activeSelf && second.activeSelf && third.activeSelf);
            Assert.Equal(3, new[] { first, second, third }.Distinct().Count());

            second.Recycle();
            Assert.False(second.activeSelf);
            // The recycled copy is inactive and is handed back by the next Spawn.
            Assert.Same(second, coin.Spawn());

            GameObject loose = new GameObject("Loose");
            // An object from no pool is destroyed on Recycle. Unity's overloaded == reports it as
            // null only after Engine.Step.
            loose.Recycle();
            Engine.Step();
            Assert.True(loose == null);
        }

        /// <summary>The rider's lanes end at the road's edge, and its speed grows from StartSpeed (12) by
        /// SpeedModifierAcceleration (1 a second), read from the game at marks between the typed commands.</summary>
        [Fact]
        public void TheRiderStaysWithinTheLanesAndSpeedsUpByItsAcceleration()
        {
            InProcessGame game = new InProcessGame();
            Type controller = game.Type("Assembly-CSharp", "Runner.PersonController.PlayerController");
            Dictionary<string, float[]> seen = new Dictionary<string, float[]>();
            // Each "#" line triggers the callback with that mark. Two swipes left from x 0 reach
            // -2, and the third swipe leaves x at -2, so -2 is the edge lane.
            game.Run(HostProcess.AfterTutorial(), "tap btnClose\ntap btnPlay\n#start\nswipe left\nswipe left\n#left\nswipe left\nwait 1\n#later\nquit\n",
                (mark, output) =>
                {
                    dynamic player = controller.GetField("sharedInstance").GetValue(null);
                    seen[mark] = new[] { (float)player.transform.position.x, (float)player.RunSpeed };
                    return new string[0];
                });

            Assert.Equal(0f, seen["#start"][0]);
            Assert.Equal(-2f, seen["#left"][0]);
            Assert.Equal(-2f, seen["#later"][0]);
            // The speed gained between #left and #later, across the third swipe and the one-second
            // wait, must be 2 within 0.05.
            Assert.InRange(seen["#later"][1] - seen["#left"][1], 1.95f, 2.05f);
            // At #start the speed is StartSpeed 12 plus whatever has accrued since play began, so
            // below 13.
            Assert.InRange(seen["#start"][1], 12f, 13f);
        }

        [Fact]
        public void RateBufferKeepsTheLatestWindow()
        {
            // With capacity 3, enqueuing 1 to 5 drops 1 and 2 as the oldest, leaving 3, 4, 5 with
            // sum 12. Clear then brings Count to 0.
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
