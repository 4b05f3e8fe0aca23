/*
 * Shared static constants: background and UI colours, parallax factors and levels, and background
 * scaling.
 */
using UnityEngine;

public class Values : MonoBehaviour {

	/// <summary>
	/// Channels are 0-255 values divided by 255.
	/// </summary>
	public static Color background = new Color(238f/255f,228f/255f,225f/255f);
	public static Color titleBackground = new Color(178f/255f,204f/255f,211f/255f);

	public static Color disabled = new Color(0.13f,0.13f,0.13f);

	public static Color transparent = new Color(0,0,0,0);
	public static Color whiteTransparent = new Color(1,1,1,0);

	//Features
	public static float parallaxFactorY = 1.015f;
	public static float parallaxFactorX = 1.01f;
	public static float addedParallax = 7;
	public static int parallaxLevels = 4;
	public static Vector3 backgroundScale = new Vector3(2.25f,1.8125f,1);
	/// <summary>
	/// Component-wise reciprocal of backgroundScale, so both must change together.
	/// </summary>
	public static Vector3 inverseBackgroundScale = new Vector3(1/2.25f,1/1.8125f,1);
}
