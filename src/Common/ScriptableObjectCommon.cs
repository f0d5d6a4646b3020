/*
 * Declares an empty abstract ScriptableObject base with no members of its own.
 */
using UnityEngine;
using Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear;
namespace Assets.IntenseTPS.Scripts.Common
{
    public abstract class ScriptableObjectCommon : ScriptableObject
    {

    }
}
