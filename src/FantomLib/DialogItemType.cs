using UnityEngine;
using System;

namespace FantomLib {
	/// <summary>
	/// Element type for pop-ups.
	/// Unity serializes these as ints, so changing a number changes the saved item type.
	/// </summary>
	[System.Serializable]
	public enum DialogItemType {
		Divisor = 0,
		Text = 1,
		Switch = 2,
		Slider = 3,
		Toggle = 4,
		#region Unsopported
		Check = 5,
		#endregion
	}
}
