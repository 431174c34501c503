/*
 * Static shorthand constructors and extension methods for Godot's Vector2, Vector3 and Color, plus
 * float interpolation helpers. Most members are stateless expression bodies that build a fresh
 * value and leave their inputs untouched. The only shared state is the two static direction tables
 * behind the neighbor lookups. Remap and RemapClamped are built by chaining InvLerp or
 * InvLerpClamped into Lerp, so changing those base helpers changes the remaps too.
 */
using Godot;
using System.Collections.Generic;
using System;
using System.Linq;
using Array = Godot.Collections.Array;
using Dictionary = Godot.Collections.Dictionary;

namespace ld48 {
	public static class Extensions {

		/// <summary>
		/// V2, V3 and C are short factories; each single-argument form repeats one value into every
		/// component, and C(n) gives an opaque grey with alpha fixed at 1.
		/// </summary>
		public static Vector2 V2(float x, float y) => new Vector2(x, y);
		public static Vector2 V2(float n) => new Vector2(n, n);
		public static Vector3 V3(float x, float y, float z) => new Vector3(x, y, z);
		public static Vector3 V3(float n) => new Vector3(n, n, n);
		public static Color C(float x, float y, float z) => new Color(x, y, z, 1);
		public static Color C(float x, float y, float z, float a) => new Color(x, y, z, a);
		public static Color C(float n) => new Color(n, n, n, 1);

		public static Vector2 Copy(this Vector2 v) => V2(v.x, v.y);
		public static Vector3 Copy(this Vector3 v) => V3(v.x, v.y, v.z);

		/// <summary>
		/// Floors each component separately, so negatives move down: (1.7, -0.2, 3) becomes (1, -1,
		/// 3).
		/// </summary>
		public static Vector3 FloorToInt(this Vector3 v) => V3(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
		public static Vector3 RoundToInt(this Vector3 v) => V3(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
		/// <summary>
		/// Multiplies component by component rather than taking a dot or cross product:
		/// (1,2,3).Times((4,5,6)) is (4,10,18).
		/// </summary>
		public static Vector3 Times(this Vector3 a, Vector3 b) => V3(a.x * b.x, a.y * b.y, a.z * b.z);

		/// <summary>
		/// Moves v into pivot-relative space, rotates it about the normal axis by angle in radians
		/// through Vector3.Rotated, then moves it back. A point on the pivot therefore stays put.
		/// </summary>
		public static Vector3 RotateAround(this Vector3 v, Vector3 pivot, Vector3 normal, float angle) => (v - pivot).Rotated(normal, angle) + pivot;

		/// <summary>
		/// Each axis is compared on its own, so the result can match neither input: (1,5) and (3,2)
		/// give (1,2).
		/// </summary>
		public static Vector2 MinComponents(this Vector2 a, Vector2 b) => V2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
		public static Vector2 MaxComponents(this Vector2 a, Vector2 b) => V2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
		public static Vector3 MinComponents(this Vector3 a, Vector3 b) => V3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
		public static Vector3 MaxComponents(this Vector3 a, Vector3 b) => V3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
		/// <summary>
		/// Applies Max with min before Min with max on each axis, so if min exceeds max on an axis,
		/// that axis comes out as max.
		/// </summary>
		public static Vector2 Clamp(this Vector2 a, Vector2 min, Vector2 max) => V2(Mathf.Min(Mathf.Max(a.x, min.x), max.x), Mathf.Min(Mathf.Max(a.y, min.y), max.y));

		public static Vector3 Abs(this Vector3 v) => V3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));

		public static Vector3 Snap(this Vector3 v) => v.Snap(Vector3.One);
		/// <summary>
		/// Floors each component to the largest multiple of resolution at or below it: 2.7 with
		/// resolution 0.5 gives 2.5, and -0.2 with resolution 1 gives -1. Every resolution
		/// component must be nonzero, since it is a divisor.
		/// </summary>
		public static Vector3 Snap(this Vector3 v, Vector3 resolution) => V3(Mathf.Floor(v.x / resolution.x) * resolution.x, Mathf.Floor(v.y / resolution.y) * resolution.y, Mathf.Floor(v.z / resolution.z) * resolution.z);

		/// <summary>
		/// Offsets used by Neighbors, in the order -x, +x, -y, +y, -z, +z. This is a private array,
		/// so callers cannot reorder it.
		/// </summary>
		private static Vector3[] neighborhood = new Vector3[]{
			V3(-1, 0, 0), V3(1, 0, 0), V3(0, -1, 0), V3(0, 1, 0), V3(0, 0, -1), V3(0, 0, 1),
		};
		/// <summary>
		/// Holds the same six unit axes as neighborhood, in a different order. It is a public
		/// mutable list, so a change made by any caller is seen by every other user.
		/// </summary>
		public static List<Vector3> orthogonals = new List<Vector3>{
			Vector3.Back, Vector3.Forward, Vector3.Up, Vector3.Down, Vector3.Left, Vector3.Right
		};
		/// <summary>
		/// Builds a new list of the six face-adjacent positions each time it is called, following
		/// the order of neighborhood.
		/// </summary>
		public static List<Vector3> Neighbors(this Vector3 v) => neighborhood.Select(o => v + o).ToList();

		public static Vector3 Normalized(this Vector3 v) => v / (int)v.Length();

		/// <summary>
		/// Swaps the components and negates one of them: (1,0) gives (0,-1) when direction is
		/// negative, and (0,1) otherwise. Zero takes the non-negative branch.
		/// </summary>
		public static Vector2 Rotate90(this Vector2 v, int direction) => direction < 0 ? V2(v.y, -v.x) : V2(-v.y, v.x);
		
		/// <summary>
		/// Runs through the sequence once and passes a zero-based counter beside each element, so a
		/// lazy sequence is evaluated exactly one time.
		/// </summary>
		public static void ForEachIndexed<T>(this System.Collections.Generic.IEnumerable<T> ie, Action<int, T> action) { int i = 0; foreach (var e in ie) action(i++, e); }

		/// <summary>
		/// Swizzles: each letter of the name picks the source component for that output slot, and o
		/// puts a zero there. xzo of (1,2,3) gives (1,3,0).
		/// </summary>
		public static Vector3 xxx(this Vector3 v) => V3(v.x, v.x, v.x);
		public static Vector3 xxy(this Vector3 v) => V3(v.x, v.x, v.y);
		public static Vector3 xxz(this Vector3 v) => V3(v.x, v.x, v.z);
		public static Vector3 xxo(this Vector3 v) => V3(v.x, v.x, 0);
		public static Vector3 xyx(this Vector3 v) => V3(v.x, v.y, v.x);
		public static Vector3 xyy(this Vector3 v) => V3(v.x, v.y, v.y);
		public static Vector3 xyz(this Vector3 v) => V3(v.x, v.y, v.z);
		public static Vector3 xyo(this Vector3 v) => V3(v.x, v.y, 0);
		public static Vector3 xzx(this Vector3 v) => V3(v.x, v.z, v.x);
		public static Vector3 xzy(this Vector3 v) => V3(v.x, v.z, v.y);
		public static Vector3 xzz(this Vector3 v) => V3(v.x, v.z, v.z);
		public static Vector3 xzo(this Vector3 v) => V3(v.x, v.z, 0);
		public static Vector3 xox(this Vector3 v) => V3(v.x, 0, v.x);
		public static Vector3 xoy(this Vector3 v) => V3(v.x, 0, v.y);
		public static Vector3 xoz(this Vector3 v) => V3(v.x, 0, v.z);
		public static Vector3 xoo(this Vector3 v) => V3(v.x, 0, 0);
		public static Vector3 yxx(this Vector3 v) => V3(v.y, v.x, v.x);
		public static Vector3 yxy(this Vector3 v) => V3(v.y, v.x, v.y);
		public static Vector3 yxz(this Vector3 v) => V3(v.y, v.x, v.z);
		public static Vector3 yxo(this Vector3 v) => V3(v.y, v.x, 0);
		public static Vector3 yyx(this Vector3 v) => V3(v.y, v.y, v.x);
		public static Vector3 yyy(this Vector3 v) => V3(v.y, v.y, v.y);
		public static Vector3 yyz(this Vector3 v) => V3(v.y, v.y, v.z);
		public static Vector3 yyo(this Vector3 v) => V3(v.y, v.y, 0);
		public static Vector3 yzx(this Vector3 v) => V3(v.y, v.z, v.x);
		public static Vector3 yzy(this Vector3 v) => V3(v.y, v.z, v.y);
		public static Vector3 yzz(this Vector3 v) => V3(v.y, v.z, v.z);
		public static Vector3 yzo(this Vector3 v) => V3(v.y, v.z, 0);
		public static Vector3 yox(this Vector3 v) => V3(v.y, 0, v.x);
		public static Vector3 yoy(this Vector3 v) => V3(v.y, 0, v.y);
		public static Vector3 yoz(this Vector3 v) => V3(v.y, 0, v.z);
		public static Vector3 yoo(this Vector3 v) => V3(v.y, 0, 0);
		public static Vector3 zxx(this Vector3 v) => V3(v.z, v.x, v.x);
		public static Vector3 zxy(this Vector3 v) => V3(v.z, v.x, v.y);
		public static Vector3 zxz(this Vector3 v) => V3(v.z, v.x, v.z);
		public static Vector3 zxo(this Vector3 v) => V3(v.z, v.x, 0);
		public static Vector3 zyx(this Vector3 v) => V3(v.z, v.y, v.x);
		public static Vector3 zyy(this Vector3 v) => V3(v.z, v.y, v.y);
		public static Vector3 zyz(this Vector3 v) => V3(v.z, v.y, v.z);
		public static Vector3 zyo(this Vector3 v) => V3(v.z, v.y, 0);
		public static Vector3 zzx(this Vector3 v) => V3(v.z, v.z, v.x);
		public static Vector3 zzy(this Vector3 v) => V3(v.z, v.z, v.y);
		public static Vector3 zzz(this Vector3 v) => V3(v.z, v.z, v.z);
		public static Vector3 zzo(this Vector3 v) => V3(v.z, v.z, 0);
		public static Vector3 zox(this Vector3 v) => V3(v.z, 0, v.x);
		public static Vector3 zoy(this Vector3 v) => V3(v.z, 0, v.y);
		public static Vector3 zoz(this Vector3 v) => V3(v.z, 0, v.z);
		public static Vector3 zoo(this Vector3 v) => V3(v.z, 0, 0);
		public static Vector3 oxx(this Vector3 v) => V3(0, v.x, v.x);
		public static Vector3 oxy(this Vector3 v) => V3(0, v.x, v.y);
		public static Vector3 oxz(this Vector3 v) => V3(0, v.x, v.z);
		public static Vector3 oxo(this Vector3 v) => V3(0, v.x, 0);
		public static Vector3 oyx(this Vector3 v) => V3(0, v.y, v.x);
		public static Vector3 oyy(this Vector3 v) => V3(0, v.y, v.y);
		public static Vector3 oyz(this Vector3 v) => V3(0, v.y, v.z);
		public static Vector3 oyo(this Vector3 v) => V3(0, v.y, 0);
		public static Vector3 ozx(this Vector3 v) => V3(0, v.z, v.x);
		public static Vector3 ozy(this Vector3 v) => V3(0, v.z, v.y);
		public static Vector3 ozz(this Vector3 v) => V3(0, v.z, v.z);
		public static Vector3 ozo(this Vector3 v) => V3(0, v.z, 0);
		public static Vector3 oox(this Vector3 v) => V3(0, 0, v.x);
		public static Vector3 ooy(this Vector3 v) => V3(0, 0, v.y);
		public static Vector3 ooz(this Vector3 v) => V3(0, 0, v.z);
		public static Vector3 ooo(this Vector3 v) => V3(0, 0, 0);
		/// <summary>
		/// Two-letter swizzles follow the same rule and return a Vector2: zx of (1,2,3) gives
		/// (3,1).
		/// </summary>
		public static Vector2 xx(this Vector3 v) => V2(v.x, v.x);
		public static Vector2 xy(this Vector3 v) => V2(v.x, v.y);
		public static Vector2 xz(this Vector3 v) => V2(v.x, v.z);
		public static Vector2 xo(this Vector3 v) => V2(v.x, 0);
		public static Vector2 yx(this Vector3 v) => V2(v.y, v.x);
		public static Vector2 yy(this Vector3 v) => V2(v.y, v.y);
		public static Vector2 yz(this Vector3 v) => V2(v.y, v.z);
		public static Vector2 yo(this Vector3 v) => V2(v.y, 0);
		public static Vector2 zx(this Vector3 v) => V2(v.z, v.x);
		public static Vector2 zy(this Vector3 v) => V2(v.z, v.y);
		public static Vector2 zz(this Vector3 v) => V2(v.z, v.z);
		public static Vector2 zo(this Vector3 v) => V2(v.z, 0);
		public static Vector2 ox(this Vector3 v) => V2(0, v.x);
		public static Vector2 oy(this Vector3 v) => V2(0, v.y);
		public static Vector2 oz(this Vector3 v) => V2(0, v.z);
		public static Vector2 oo(this Vector3 v) => V2(0, 0);
		/// <summary>
		/// The Vector2 overloads have no z letter, because the source only has x and y: xoy of
		/// (4,5) gives (4,0,5).
		/// </summary>
		public static Vector3 xxx(this Vector2 v) => V3(v.x, v.x, v.x);
		public static Vector3 xxy(this Vector2 v) => V3(v.x, v.x, v.y);
		public static Vector3 xxo(this Vector2 v) => V3(v.x, v.x, 0);
		public static Vector3 xyx(this Vector2 v) => V3(v.x, v.y, v.x);
		public static Vector3 xyy(this Vector2 v) => V3(v.x, v.y, v.y);
		public static Vector3 xyo(this Vector2 v) => V3(v.x, v.y, 0);
		public static Vector3 xox(this Vector2 v) => V3(v.x, 0, v.x);
		public static Vector3 xoy(this Vector2 v) => V3(v.x, 0, v.y);
		public static Vector3 xoo(this Vector2 v) => V3(v.x, 0, 0);
		public static Vector3 yxx(this Vector2 v) => V3(v.y, v.x, v.x);
		public static Vector3 yxy(this Vector2 v) => V3(v.y, v.x, v.y);
		public static Vector3 yxo(this Vector2 v) => V3(v.y, v.x, 0);
		public static Vector3 yyx(this Vector2 v) => V3(v.y, v.y, v.x);
		public static Vector3 yyy(this Vector2 v) => V3(v.y, v.y, v.y);
		public static Vector3 yyo(this Vector2 v) => V3(v.y, v.y, 0);
		public static Vector3 yox(this Vector2 v) => V3(v.y, 0, v.x);
		public static Vector3 yoy(this Vector2 v) => V3(v.y, 0, v.y);
		public static Vector3 yoo(this Vector2 v) => V3(v.y, 0, 0);
		public static Vector3 oxx(this Vector2 v) => V3(0, v.x, v.x);
		public static Vector3 oxy(this Vector2 v) => V3(0, v.x, v.y);
		public static Vector3 oxo(this Vector2 v) => V3(0, v.x, 0);
		public static Vector3 oyx(this Vector2 v) => V3(0, v.y, v.x);
		public static Vector3 oyy(this Vector2 v) => V3(0, v.y, v.y);
		public static Vector3 oyo(this Vector2 v) => V3(0, v.y, 0);
		public static Vector3 oox(this Vector2 v) => V3(0, 0, v.x);
		public static Vector3 ooy(this Vector2 v) => V3(0, 0, v.y);
		public static Vector2 xx(this Vector2 v) => V2(v.x, v.x);
		public static Vector2 xy(this Vector2 v) => V2(v.x, v.y);
		public static Vector2 xo(this Vector2 v) => V2(v.x, 0);
		public static Vector2 yx(this Vector2 v) => V2(v.y, v.x);
		public static Vector2 yy(this Vector2 v) => V2(v.y, v.y);
		public static Vector2 yo(this Vector2 v) => V2(v.y, 0);
		public static Vector2 ox(this Vector2 v) => V2(0, v.x);
		public static Vector2 oy(this Vector2 v) => V2(0, v.y);
		public static Vector2 oo(this Vector2 v) => V2(0, 0);

		/// <summary>
		/// Keeps the RGB channels and replaces only alpha.
		/// </summary>
		public static Color Alpha(this Color c, float alpha) => C(c.r, c.g, c.b, alpha);
		/// <summary>
		/// Interpolates every channel, alpha included, linearly from c toward o. An alpha of 0
		/// returns c and 1 returns o; the value is not clamped, so values outside 0..1 extrapolate
		/// past either color.
		/// </summary>
		public static Color Mix(this Color c, Color o, float alpha) => C(
			c.r + (o.r - c.r) * alpha, c.g + (o.g - c.g) * alpha, c.b + (o.b - c.b) * alpha, c.a + (o.a - c.a) * alpha
		);

		/// <summary>
		/// Max is applied before Min, so when min is greater than max the result is max.
		/// </summary>
		public static float Clamp(this float a, float min, float max) => Mathf.Min(Mathf.Max(a, min), max);

		/// <summary>
		/// Returns a at t=0 and b at t=1, and extrapolates outside that range: 2.Lerp(6, 0.25) is
		/// 1.5 + 1.5 = 3.
		/// </summary>
		public static float Lerp(this float a, float b, float t) => (1 - t) * a + b * t;
		/// <summary>
		/// Inverse of Lerp, giving where v sits between a and b: 3.InvLerp(2, 6) is 0.25. The
		/// bounds a and b must differ.
		/// </summary>
		public static float InvLerp(this float v, float a, float b) => (v - a)/(b - a);
		/// <summary>
		/// Maps v from the input range to the output range without clamping: 3 from [2,6] gives t =
		/// 0.25, which becomes 25 in [0,100]; 10 from the same ranges gives 200.
		/// </summary>
		public static float Remap(this float v, float iMin, float iMax, float oMin, float oMax) {
			var t = v.InvLerp(iMin, iMax);
			return oMin.Lerp(oMax, t);
		}

		/// <summary>
		/// Same ratio as InvLerp, held to the range 0..1, so values outside a..b stick to the
		/// nearer end.
		/// </summary>
		public static float InvLerpClamped(this float v, float a, float b) => Mathf.Clamp((v - a)/(b - a),0,1);

		/// <summary>
		/// Same as Remap, but the clamped t keeps the output between oMin and oMax: 10 from [2,6]
		/// to [0,100] gives t = 1, so the result is 100.
		/// </summary>
		public static float RemapClamped(this float v, float iMin, float iMax, float oMin, float oMax) {
			var t = v.InvLerpClamped(iMin, iMax);
			return oMin.Lerp(oMax, t);
		}



	}
}
