/*
 * Keyboard test driver for the LocomotionManagerOrderModder on the same object. It moves the agent
 * through the active test transforms one at a time, and each press of T resumes movement and
 * targets the next one. The chosen speed and autoBreak are reapplied every frame.
 */
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Locomotion;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.Debugging
{
    public class LocomOrderTester : MonoBehaviour
    {

        public List<Transform> _testTransforms;
        public bool autoBreak = true;
        List<Transform> _testPositions = new List<Transform>();
        public bool StopMove;
        public int _curIndex;
        LocomotionManagerOrderModder locomOrderModder;

        public LocomSpeedType speed;

        void Start()
        {
            locomOrderModder = GetComponent<LocomotionManagerOrderModder>();

            // Only transforms active when Start runs are kept. At least one must be active,
            // because index 0 is used right away.
            foreach (var item in _testTransforms.FindAll(x => x.gameObject.activeSelf))
            {
                _testPositions.Add(item);
            }
            _curIndex = 0;

            locomOrderModder.SetMovePosition(_testPositions[_curIndex].position, true);
        }

        void Update()
        {
            // Called every frame, so inspector changes to speed or autoBreak take effect
            // immediately.
            locomOrderModder.SetTryMoveSpeedType(speed, autoBreak);

            if (Input.GetKeyDown(KeyCode.T))
            {
                locomOrderModder.Resume();
                _curIndex++;
                // Wraps around: with three positions, index 2 advances to 3 and resets to 0.
                if (_curIndex >= _testPositions.Count)
                    _curIndex = 0;
                locomOrderModder.SetMovePosition(_testPositions[_curIndex].position, true);
            }

        }


    }
}
