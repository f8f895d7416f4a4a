/*
 * Checks the outside packages on EngineLoop alone: a LeanTween move finishing or cancelled, a
 * SerializableCallback calling a private method by name, and a FollowerEntity walking to a point.
 */
using Pathfinding;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The outside packages' work the jobs rest on: tweens, inspector callbacks and squad movement.
    /// </summary>
    public class PackagesTests
    {
        /// <summary>
        /// Price is private; the callback reaches it by name.
        /// </summary>
        public class Costs : MonoBehaviour
        {
            int Price(int level) => 100 * level;
        }

        static void Seconds(float s)
        {
            // Runs frames of 1/30 s, rounded: 0.5 s is 15 frames and 1.5 s would be 45.
            for (int i = 0; i < (int)System.Math.Round(s * 30); i++)
            {
                EngineLoop.Frame(1f / 30f);
            }
        }

        [Fact]
        public void TweenReachesItsTargetOnTimeCompletesOnceAndCancelStopsIt()
        {
            EngineLoop.Reset();
            var moved = new GameObject("moved");
            int done = 0;
            LeanTween.move(moved, new Vector3(10, 0, 0), 1f).setOnComplete(() => done++);
            Seconds(0.5f);
            Assert.Equal(0, done);
            // By 1.5 s the 1 s tween has ended, so the complete callback has run once.
            Seconds(1f);
            Assert.Equal(10, moved.transform.position.x, 2);
            Assert.Equal(1, done);
            var stopped = new GameObject("stopped");
            LeanTween.move(stopped, new Vector3(10, 0, 0), 1f).setOnComplete(() => done++);
            Seconds(0.5f);
            LeanTween.cancel(stopped);
            Seconds(1f);
            // Cancelled halfway, the object stays short of the target, and done stays at 1 from
            // the first tween.
            Assert.InRange(stopped.transform.position.x, 1, 9);
            Assert.Equal(1, done);
        }

        [Fact]
        public void InspectorCallbackReturnsTheTargetMethodsValue()
        {
            EngineLoop.Reset();
            // The args go to Price, so 3 gives 100 * 3 = 300.
            var callback = new SerializableCallback<int> { target = new GameObject("b").AddComponent<Costs>(), methodName = "Price", args = new object[] { 3 } };
            Assert.Equal(300, callback.Invoke());
        }

        [Fact]
        public void SquadWalksToItsDestinationAndStops()
        {
            EngineLoop.Reset();
            var squad = new GameObject("squad").AddComponent<FollowerEntity>();
            squad.maxSpeed = 5;
            squad.destination = new Vector3(10, 0, 0);
            // At speed 5 the 10 units take at least 2 s, so after 1 s it has not arrived; after 3
            // s it has, and a further second must leave it still.
            Seconds(1f);
            Assert.False(squad.reachedDestination);
            Seconds(2f);
            Assert.True(squad.reachedDestination);
            Vector3 at = squad.transform.position;
            Seconds(1f);
            Assert.Equal(at, squad.transform.position);
            Assert.Equal(10, at.x, 0);
        }
    }
}
