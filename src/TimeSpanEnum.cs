/*
 * Time steps from 0 to 200 in tens. Each member's value equals the number in its name; no unit is
 * given.
 */
namespace BRATAZO.Dalie64PlugIn {
	public enum TimeSpanEnum : int {
		TimeSpan0 = 0,
		TimeSpan10 = 10,
		TimeSpan20 = 20,
		TimeSpan30 = 30,
		TimeSpan40 = 40,
		TimeSpan50 = 50,
		TimeSpan60 = 60,
		TimeSpan70 = 70,
		TimeSpan80 = 80,
		TimeSpan90 = 90,
		TimeSpan100 = 100,
		TimeSpan110 = 110,
		TimeSpan120 = 120,
		TimeSpan130 = 130,
		TimeSpan140 = 140,
		TimeSpan150 = 150,
		TimeSpan160 = 160,
		TimeSpan170 = 170,
		TimeSpan180 = 180,
		TimeSpan190 = 190,
		TimeSpan200 = 200
	}
}
