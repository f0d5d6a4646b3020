/*
 * Spawns test agents when a key is pressed: T drops a random soldier prefab and Y drops a random
 * robot prefab. Each kind steps through its own drop points in order and is parented under its own
 * transform.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.Debugging
{
    public class ShooterDropper : MonoBehaviour
    {
        public List<Transform> soldierDropPoints;
        public List<GameObject> soldierPrefabs;
        public Transform soldierParent;
        int _soldierPointIndex;

        public List<Transform> robotDropPoints;
        public List<GameObject> robotPrefabs;
        public Transform robotParent;
        int _robotPointIndex;

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                DropAI(soldierDropPoints, soldierPrefabs, soldierParent, ref _soldierPointIndex);
                // The early return means that if T and Y are pressed in the same frame, only the
                // soldier is dropped.
                return;
            }

            if (Input.GetKeyDown(KeyCode.Y))
            {
                DropAI(robotDropPoints, robotPrefabs, robotParent, ref _robotPointIndex);
            }

        }

        private void DropAI(List<Transform> _dropPoints, List<GameObject> _prefabs, Transform _parent, ref int _index)
        {
            if (_dropPoints == null || _prefabs == null)
                return;

            // Destroyed or unassigned entries fail Unity's bool check, so they are pruned from the
            // serialized lists themselves.
            _dropPoints.RemoveAll(x => !x);
            _prefabs.RemoveAll(x => !x);

            if (_dropPoints.Count > 0 && _prefabs.Count > 0)
            {
                // Checked on each call because pruning can shrink the list. Example: with three
                // points, index 3 resets to 0, while index 2 spawns at point 2 and leaves the
                // index at 3.
                if (_index >= _dropPoints.Count)
                    _index = 0;

                GameObject prefab = _prefabs.ElementAt(Random.Range(0, _prefabs.Count));

                // Uses the prefab's own rotation, not the drop point's.
                Instantiate(prefab, _dropPoints.ElementAt(_index++).position, prefab.transform.rotation, _parent);
            }
        }

    }

}
