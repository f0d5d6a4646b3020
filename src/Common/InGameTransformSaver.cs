/*
 * An empty MonoBehaviour with no members, so attaching it does nothing.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Common
{
    public class InGameTransformSaver : MonoBehaviour
    {

    }
}
