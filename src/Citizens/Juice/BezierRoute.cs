/*
 * Moves a row of spawned dots along a cubic Bezier curve set by four control points, using
 * LeanTween spline tweens over sampled points. On the first enable, SpawnDots samples the whole
 * curve into fullpath. It then spawns ten dots, each starting farther along the curve with a
 * shorter duration, and each dot loops the full path once its first run completes. OnDisable
 * cancels the dots' tweens. A later OnEnable restarts each dot on its stored partial path instead
 * of spawning new ones, and OnDrawGizmos draws the same curve in the editor.
 */
using System.Collections.Generic;

using UnityEngine;

using System.Linq;

namespace SoltaVex.Citizens.Juice
{
    public class BezierRoute : MonoBehaviour
    {
        [SerializeField]
        private List<Transform> controlPoints = new List<Transform>();

        [SerializeField]
        private List<BezierFollow> children = new List<BezierFollow>();

        [SerializeField]
        public GameObject prefab;
        [SerializeField]
        private GameObject firstChild;
        [SerializeField]
        private Transform positionToReach;


        [SerializeField]
        private float childDistanceToReach = 3f;



        [SerializeField]
        private bool childReachedDestination = false;


        public float spawnTimeDelay = 3f;

        private Vector3 gizmosPosition;
        public List<Vector3> fullpath = new List<Vector3>();

        private List<GameObject> dots = new List<GameObject>();
        private List<List<Vector3>> dotsPaths = new List<List<Vector3>>();

        public float timeRemaining;

        void Start()
        {
        }

        void OnDisable()
        {
            foreach (GameObject dot in dots)
            {
                LeanTween.cancel(dot);
            }
        }

        void OnEnable()
        {
            if (dots.Count == 0)
            {
                SpawnDots();
            }
            else
            {
                ResumePath();
            }
        }

        private void MoveSplineFullPath(object obj)
        {
            // Loops the dot over the whole sampled curve at 15 seconds per pass, repeated 9999
            // times.
            LeanTween.moveSplineLocal((GameObject)obj, fullpath.ToArray(), 15).setRepeat(9999);
        }

        private async void ResumePath()
        {
            float delay = 0;
            for (var i = 0; i < dots.Count; i++)
            {
                // Durations match SpawnDots. Dot i gets delay 0.1·i and 15 − 1.5·i seconds, so dot
                // 3 gets 10.5 seconds on its shorter stored path.
                LeanTween.moveSplineLocal(dots[i], dotsPaths[i].ToArray(), 15 - (delay * 15)).setOnComplete(MoveSplineFullPath, dots[i]);
                delay += 0.1f;
                await System.Threading.Tasks.Task.Delay(5);
            }
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.white;
            // Samples t in steps of 0.05 with the cubic Bernstein form (1−t)³P0 + 3(1−t)²tP1 +
            // 3(1−t)t²P2 + t³P3 in world space. At least four control points must be assigned.
            for (float t = 0f; t <= 1; t += 0.05f)
            {
                gizmosPosition =
                    (Mathf.Pow((1 - t), 3)) * controlPoints[0].position +
                    3 * Mathf.Pow((1 - t), 2) * t * controlPoints[1].position +
                    3 * (1 - t) * Mathf.Pow(t, 2) * controlPoints[2].position +
                    Mathf.Pow(t, 3) * controlPoints[3].position;


                Gizmos.DrawSphere(gizmosPosition, 0.25f);
            }

            Gizmos.color = Color.red;
            // Red spheres mark coarser steps of 0.2 along the same curve.
            for (float t = 0f; t <= 1; t += 0.2f)
            {
                gizmosPosition =
                    (Mathf.Pow((1 - t), 3)) * controlPoints[0].position +
                    3 * Mathf.Pow((1 - t), 2) * t * controlPoints[1].position +
                    3 * (1 - t) * Mathf.Pow(t, 2) * controlPoints[2].position +
                    Mathf.Pow(t, 3) * controlPoints[3].position;


                Gizmos.DrawSphere(gizmosPosition, 0.25f);
            }
        }

        private async void SpawnDots()
        {
            // Samples local positions from t = 0 to about t = 1.1, so the last few points lie past
            // the final control point. fullpath is only appended to, which is why it is filled
            // only when no dots exist yet.
            for (float t = 0f; t <= 1.1f; t += 0.05f)
            {
                fullpath.Add(
                    (Mathf.Pow((1 - t), 3)) * controlPoints[0].localPosition +
                    3 * Mathf.Pow((1 - t), 2) * t * controlPoints[1].localPosition +
                    3 * (1 - t) * Mathf.Pow(t, 2) * controlPoints[2].localPosition +
                    Mathf.Pow(t, 3) * controlPoints[3].localPosition);
            }

            float delay = 0;
            while (delay <= 0.99f)
            {
                List<Vector3> path = new List<Vector3>();
                // Each dot's path starts at its own delay. For example, delay 0.5 samples t from
                // 0.5 to about 1.1.
                for (float t = delay; t <= 1.1f; t += 0.05f)
                {

                    path.Add(
                    (Mathf.Pow((1 - t), 3)) * controlPoints[0].localPosition +
                    3 * Mathf.Pow((1 - t), 2) * t * controlPoints[1].localPosition +
                    3 * (1 - t) * Mathf.Pow(t, 2) * controlPoints[2].localPosition +
                    Mathf.Pow(t, 3) * controlPoints[3].localPosition);
                }
                // Every dot is spawned at the first curve point and parented to this route.
                GameObject child = Instantiate(prefab, fullpath[0], prefab.transform.rotation, this.transform);
                dots.Add(child);
                dotsPaths.Add(path);
                await System.Threading.Tasks.Task.Delay(5);
                // The tween starts after the short wait, and its duration shrinks with the start
                // parameter: delay 0.5 gives 7.5 seconds. The loop ends after delay 0.9, giving
                // ten dots.
                LeanTween.moveSplineLocal(child, path.ToArray(), 15 - (delay * 15)).setOnComplete(MoveSplineFullPath, child);
                delay += 0.1f;
            }
        }
    }
}
