/*
 * Empty base type; the blackboard stores, finds and removes entries by their runtime subtype.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI
{
    public class AIBbData
    {
        public AIBbData()
        {
        }
    }
}
