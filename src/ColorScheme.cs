/*
 * Holds Inspector-set colors for the camera background, level bar, buildings and roads, labeled
 * with a scheme type whose enum has Levels and PerfectMode values.
 */
using UnityEngine;

public class ColorScheme : MonoBehaviour
{
	[SerializeField]
	private ColorScemeType colorScemeType;
	[Header("Level colors")]
	[SerializeField]
	public Color cameraBackgroundColor;

	[SerializeField]
	public Color levelBarFillColor;
	[Header("Perfect Mode Color")]
	[SerializeField]
	public Color buildingsColor;

	[SerializeField]
	public Color buildingsLightColor;

	[SerializeField]
	public Color curveRoadColor;

	[SerializeField]
	public Color leftRightRoadColor;
	
	public enum ColorScemeType
	{
		Levels,
		PerfectMode
	}
}
