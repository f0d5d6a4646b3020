/*
 * Empty abstract ScriptableObject base for AI set assets such as AISystemSet.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISystems
{
    public abstract class ScriptableSetAI : ScriptableObject
    {
    }
}
