/*
 * A serializable pair of a throwable and a count (default 1), both set in the inspector and
 * exposed read-only.
 */
using System;
using UnityEngine;

namespace Assets.IntenseTPS.Scripts.Controllers.Humanoid.Gear.Throwable
{
	[Serializable]
	public class ThrowableNCount
	{
		[SerializeField]
		private ThrowableBase throwable;
		[SerializeField]
		private int count = 1;

		public ThrowableBase Throwable
		{
			get
			{
				return throwable;
			}
		}

		public int Count
		{
			get
			{
				return count;
			}
		}
	}
}
