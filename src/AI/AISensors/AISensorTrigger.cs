/*
 * Empty abstract subtype of AISensor that adds no members of its own.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.AI.AISensors
{
    public abstract class AISensorTrigger : AISensor
    {

    }
}
