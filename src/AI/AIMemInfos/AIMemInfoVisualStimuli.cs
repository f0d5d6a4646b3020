/*
 * Base for seen objects: tracks the object's visibility and position from each Update, derives
 * Confidence as visibility divided by 100, and remembers the last position where the object was
 * visible.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Assets.IntenseTPS.Scripts.AI.AIMemInfos
{
    public abstract class AIMemInfoVisualStimuli : AIMemInfo
    {
        public GameObject StimuliGo { get; protected set; }
        public float Visibility { get; protected set; }
        public Vector3 Position { get; protected set; }
        public Vector3 LastVisiblePosition { get; private set; }
        private float _confidence = 0;
        public override float Confidence { get { return _confidence; } }

        public AIMemInfoVisualStimuli(GameObject _stimuliGo)
        {
            StimuliGo = _stimuliGo;
            LastVisiblePosition = _stimuliGo.transform.position;
        }

        public void Update(float _visibility, Vector3 _position)
        {
            Visibility = _visibility;
            Position = _position;
            UpdateTime = Time.time;
            // E.g. visibility 45 gives confidence 0.45.
            _confidence = Visibility / 100f;
            // An update with zero visibility keeps the previous LastVisiblePosition while Position
            // still moves.
            if (_visibility > 0)
            {
                LastVisiblePosition = Position;
            }
        }

        public override string ToString()
        {
            return string.Format("Visual | GO = {0:0.00} | Visibility = {1:0.00}", StimuliGo.name,  Visibility);
        }
    }
}
