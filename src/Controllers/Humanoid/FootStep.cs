using Assets.IntenseTPS.Scripts.Common;
using Assets.IntenseTPS.Scripts.Controllers.GameCameras.Cameras.CameraShakers;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid
{
	/// <summary>
	/// The player's feet: GroundedManager keeps onGroud, and a jump or a kick hit shakes the
	/// player camera with one of the listed shakers picked at random.
	/// </summary>
	public class FootStep : MonoBehaviour
	{
		[HideInInspector]
		public bool onGroud = true;

		public List<CamShakerBase> jumpCamShakers = new List<CamShakerBase>();
		public List<CamShakerBase> kickCamShakers = new List<CamShakerBase>();

		public void JumpCamShaker()
		{
			Shake(jumpCamShakers);
		}

		public void KickCamShaker()
		{
			Shake(kickCamShakers);
		}

		private void Shake(List<CamShakerBase> _shakers)
		{
			if (_shakers.Count != 0)
			{
				PlayerSlot.Instance.tpsCamera.AddCameraShake(_shakers[Random.Range(0, _shakers.Count)]);
			}
		}
	}
}
