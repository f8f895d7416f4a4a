/*
 * Steps the game's engine loop by hand against scenes built in code, one fixed-step frame at a
 * time. Scene resets the loop, clears the shared Calls log, registers a scene whose loading runs
 * the given builder, loads it and runs one frame. Each test then runs Frames and compares the log,
 * which Probe fills from its life-cycle methods, its trigger callback and its coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Citizens;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The engine rules the game's jobs rest on: life order, scaled-time coroutines, clones,
    /// destroy and triggers.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// Static, so every Probe writes to one list in call order; Scene clears it before each
        /// build.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        public class Probe : MonoBehaviour
        {
            public Transform child;
            void Awake() => Calls.Add(name + ".Awake");
            void Start() => Calls.Add(name + ".Start");
            void Update() => Calls.Add(name + ".Update");
            void OnTriggerEnter(Collider other) => Calls.Add(name + ".Enter " + other.name);

            public IEnumerator Wait()
            {
                // Scaled time: one second of game time, which Time.timeScale stretches or stops.
                yield return new WaitForSeconds(1f);
                Calls.Add("resumed");
            }
        }

        /// <summary>
        /// Each frame moves time on by 0.1 s by default, so ten frames make one second.
        /// </summary>
        static void Frames(int n, float step = 0.1f)
        {
            for (int i = 0; i < n; i++)
            {
                EngineLoop.Frame(step);
            }
        }

        static void Scene(System.Action build)
        {
            EngineLoop.Reset();
            Calls.Clear();
            // The builder runs while the scene is loading.
            SceneManager.RegisterScene("EngineTest", s => build());
            SceneManager.LoadScene("EngineTest");
            Frames(1);
        }

        [Fact]
        public void StartRunsAfterEveryAwakeOfTheSceneAndBeforeTheFirstUpdate()
        {
            Scene(() =>
            {
                new GameObject("a").AddComponent<Probe>();
                new GameObject("b").AddComponent<Probe>();
            });
            Frames(1);
            // Only the first six entries are compared, since the frames that follow add more
            // Update lines.
            Assert.Equal(new[] { "a.Awake", "b.Awake", "a.Start", "b.Start", "a.Update", "b.Update" }, Calls.GetRange(0, 6));
        }

        [Fact]
        public void CoroutineWaitsScaledTimeAndNotWhilePaused()
        {
            Scene(() => new GameObject("a").AddComponent<Probe>());
            Probe p = Object.FindObjectOfType<Probe>();
            p.StartCoroutine(p.Wait());
            // With time stopped, 20 frames add nothing; 8 frames at scale 1 make 0.8 s, still too
            // short; 3 more reach 1.1 s and the coroutine resumes.
            Time.timeScale = 0;
            Frames(20);
            Assert.DoesNotContain("resumed", Calls);
            Time.timeScale = 1;
            Frames(8);
            Assert.DoesNotContain("resumed", Calls);
            Frames(3);
            Assert.Contains("resumed", Calls);
        }

        [Fact]
        public void CloneRemapsChildReferencesAndDestroyedObjectsEqualNull()
        {
            Probe original = null;
            Scene(() =>
            {
                original = new GameObject("a").AddComponent<Probe>();
                original.child = new GameObject("c").transform;
                original.child.SetParent(original.transform);
            });
            Probe clone = Object.Instantiate(original);
            Assert.Equal("a(Clone)", clone.name);
            // The clone's child field points at the clone's own child, not at the original's.
            Assert.Same(clone.transform.GetChild(0), clone.child);
            Object.Destroy(clone.gameObject);
            // Destroy takes effect later: the object still compares unequal to null until one
            // frame has run.
            Assert.True(clone != null);
            Frames(1);
            Assert.True(clone == null);
        }

        [Fact]
        public void TriggerWithARigidbodyEntersOnce()
        {
            Scene(() =>
            {
                var zone = new GameObject("zone");
                zone.AddComponent<BoxCollider>().isTrigger = true;
                // Only the zone has a rigidbody, a kinematic one; the unit's sphere has none, yet
                // over 10 frames of overlap the enter fires exactly once.
                zone.AddComponent<Rigidbody>().isKinematic = true;
                zone.AddComponent<Probe>();
                new GameObject("unit").AddComponent<SphereCollider>();
            });
            Frames(10);
            Assert.Single(Calls.FindAll(c => c == "zone.Enter unit"));
        }

        [Fact]
        public void DelayedDestroyRemovesItsObjectAfterItsDelay()
        {
            GameObject go = null;
            Scene(() => go = new GameObject("debris"));
            go.AddComponent<DelayedDestroy>().delay = 2f;
            // 15 frames make 1.5 s, less than the 2 s delay; 10 more make 2.5 s and the object is
            // gone.
            Frames(15);
            Assert.True(go != null);
            Frames(10);
            Assert.True(go == null);
        }
    }
}
