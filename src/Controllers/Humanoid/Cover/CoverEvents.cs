/*
 * Callbacks CoverManager raises: the enter callback gets position, normal and left-side flag.
 */
using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Cover
{
    public class CoverEvents
    {
        public Action<Vector3, Vector3, bool> OnCoverEnter;
        public Action OnCoverExit;
    }
}
