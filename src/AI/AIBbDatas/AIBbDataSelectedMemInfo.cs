/*
 * Generic blackboard entry for the selected memory item of one type, such as the enemy the fire
 * action reads or the cover the enter-cover action reads.
 */
namespace Assets.IntenseTPS.Scripts.AI.AIBbDatas
{
    public class AIBbDataSelectedMemInfo<T_MemInfo> : AIBbData
          where T_MemInfo : AIMemInfo
    {
        public T_MemInfo SelectedMemInfo { get; private set; }

        public AIBbDataSelectedMemInfo(T_MemInfo _selected)
        {
            SelectedMemInfo = _selected;
        }
    }
}
