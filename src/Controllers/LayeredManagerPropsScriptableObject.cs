/*
 * Empty abstract base for ScriptableObject assets that hold manager props.
 */
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers
{

	public abstract class LayeredManagerPropsScriptableObject : ScriptableObject
  {
	}

}
