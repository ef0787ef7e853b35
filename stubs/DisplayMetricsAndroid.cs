// Stand-in for the device's display metrics: sizes come from Screen, the density is a setting
// (3 unless the host changes it).
using UnityEngine;

public static class DisplayMetricsAndroid
{
	public static float Density = 3;

	public static int DensityDPI {
		get { return (int)(160 * Density); }
	}

	public static int WidthPixels {
		get { return Screen.width; }
	}

	public static int HeightPixels {
		get { return Screen.height; }
	}

	public static float ScaledDensity {
		get { return Density; }
	}

	public static float XDPI {
		get { return 160 * Density; }
	}

	public static float YDPI {
		get { return 160 * Density; }
	}
}
