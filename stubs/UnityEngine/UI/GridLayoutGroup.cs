// Stand-in for the Unity engine, written from this project's callers.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A grid layout: before the frame is drawn (LateUpdate) its active children, in sibling order, are sized to cellSize
    /// and placed row by row from the upper left corner of its rect, with no padding or spacing.
    /// </summary>
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = value; }

        void LateUpdate()
        {
            Rect rect = ((RectTransform)transform).rect;
            int count = 0;
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf) count++;
            int columns = m_Constraint == Constraint.FixedColumnCount ? m_ConstraintCount
                : m_Constraint == Constraint.FixedRowCount ? Mathf.CeilToInt(count / (float)Mathf.Max(1, m_ConstraintCount))
                : Mathf.FloorToInt(rect.width / m_CellSize.x);
            columns = Mathf.Max(1, columns);
            int i = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf) continue;
                var cell = child as RectTransform;
                Vector2 pivot = cell ? cell.pivot : new Vector2(0.5f, 0.5f);
                if (cell) cell.sizeDelta = m_CellSize;
                child.localPosition = new Vector3(rect.x + (i % columns + pivot.x) * m_CellSize.x, rect.y + rect.height - (i / columns + 1f - pivot.y) * m_CellSize.y, child.localPosition.z);
                i++;
            }
        }
    }
}
