/*
 * Tracks two point totals. GlobalPoints is the one that spending and HasPoints use; Points has a
 * setter that raises OnPointsChangedCallback. AddPoints raises both totals, RemovePoints and
 * HasPoints touch only GlobalPoints, and the Load methods restore saved values.
 */
using System;
using UnityEngine;

namespace SoltaVex.Citizens.Managers
{
    /// <summary>
    /// Manages points, both level and global ones, which can be used to unlock upgrades
    /// </summary>
    public class PointsManager : MonoBehaviour
    {
        public static PointsManager Instance;
        public int GlobalPoints
        {
            get
            {
                return _globalPoints;
            }
            private set
            {
                _globalPoints = value;
            }
        }
        public int Points
        {
            get
            {
                return _points;
            }
            private set
            {
                _points = value;
                if (OnPointsChangedCallback != null)
                {
                    OnPointsChangedCallback();
                }
            }
        }
        public delegate void OnPointsChanged();
        public OnPointsChanged OnPointsChangedCallback;
        [SerializeField]
        private int _globalPoints;
        [SerializeField]
        private int _points;
        void Awake()
        {
            if (Instance == null)
                Instance = this;
            else
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
        }
        public void AddPoints(int points)
        {
            // A boost of 1 leaves amounts unchanged: AddPoints(5) adds 5 to each total and fires
            // the callback once, from the Points setter.
            float pointBoost = 1;
            GlobalPoints += Convert.ToInt32(points * pointBoost);
            Points += Convert.ToInt32(points * pointBoost);
        }

        public void RemovePoints(int points)
        {
            // There is no lower bound; without a prior HasPoints check, GlobalPoints can go
            // negative.
            GlobalPoints -= points;
        }

        public void LoadGlobalPoints(int p)
        {
            // Setting GlobalPoints raises no callback, unlike LoadPoints.
            GlobalPoints = p;
        }

        public void LoadPoints(int p)
        {
            Points = p;
        }

        public bool HasPoints(int points)
        {
            // An exact balance counts: 10 points satisfy HasPoints(10).
            if (GlobalPoints >= points)
                return true;
            return false;
        }
    }
}
