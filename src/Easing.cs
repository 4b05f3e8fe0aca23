/// <summary>
/// Robert Penner's easing curves, taking and returning k from 0 to 1.
/// </summary>
public static class Easing {

	public static class Cubic {
		public static float InOut (float k) {
			if((k *= 2f) < 1f) return 0.5f * k * k * k;
			return 0.5f * ((k -= 2f) * k * k + 2f);
		}
	}

	/// <summary>
	/// Overshoots past 1 by about 10% before settling.
	/// </summary>
	public static class Back {
		public static float Out (float k) {
			float s = 1.70158f;
			return (k -= 1f) * k * ((s + 1f) * k + s) + 1f;
		}
	}
}
