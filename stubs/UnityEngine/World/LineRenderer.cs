// Stand-in for the Unity engine, written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Draws nothing: keeps its positions (two by default).</summary>
    public class LineRenderer : Renderer
    {
        List<Vector3> positions = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => positions.Count;
            set
            {
                if (value < positions.Count) positions.RemoveRange(value, positions.Count - value);
                while (positions.Count < value) positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        /// <summary>Sets the first positions; positionCount stays as it is.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < this.positions.Count; i++) this.positions[i] = positions[i];
        }
    }
}
