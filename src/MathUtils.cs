/*
 * Integer index helpers. mod gives 0..n-1 even for negative a, loopingMod bounces back and forth
 * over 0..n-1, and clampMod clamps to 0..n-1.
 */
using UnityEngine;

public class MathUtils {

	public static int mod(int a, int n)
	{
		int res = a % n;
		if(res < 0)
			res = res + n;

		return res;
	}

	public static int loopingMod(int a, int n)
	{
		if(a < 0)
			a += 2*n;

		int res = a % (2*n);

		if(res >= n){
			// With n = 3, a = 4 gives 3-1-(4-3) = 1, so a = 0..5 yields 0,1,2,2,1,0.
			res = n-1-(res-n);
		}

		return res;
	}

	public static int clampMod(int a, int n)
	{
		if(a < 0)
			return 0;
		else if(a > n-1)
			return n-1;
		else
			return a;
	}
}
