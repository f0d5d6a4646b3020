// Stand-in for the night-vision image effect, written from this project's callers: a camera component that draws nothing, switched by enabled.
using UnityEngine;

public class DeferredNightVisionEffect : MonoBehaviour
{
}
