/*
 * Percentage steps where each member's value equals the number in its name: steps of 1 from 0 to
 * 10, then steps of 5 up to 100.
 */
namespace BRATAZO.Dalie64PlugIn {
    public enum ItemValueEnum
    {
        Percent0 = 0,
        Percent1 = 1,
        Percent2 = 2,
        Percent3 = 3,
        Percent4 = 4,
        Percent5 = 5,
        Percent6 = 6,
        Percent7 = 7,
        Percent8 = 8,
        Percent9 = 9,
        Percent10 = 10,
        /// <summary>
        /// Step size changes here from 1 to 5.
        /// </summary>
        Percent15 = 15,
        Percent20 = 20,
        Percent25 = 25,
        Percent30 = 30,
        Percent35 = 35,
        Percent40 = 40,
        Percent45 = 45,
        Percent50 = 50,
        Percent55 = 55,
        Percent60 = 60,
        Percent65 = 65,
        Percent70 = 70,
        Percent75 = 75,
        Percent80 = 80,
        Percent85 = 85,
        Percent90 = 90,
        Percent95 = 95,
        Percent100 = 100
    }
}
