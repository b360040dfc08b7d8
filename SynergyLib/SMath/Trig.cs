namespace SynergyLib.SMath
{
    public static class Trig
    {
        /// <summary>
        /// The turn from <paramref name="b"/> to <paramref name="a"/> in degrees, the short way
        /// round: a - b wrapped into (-180, 180]. For example, 10 and 350 give 20.
        /// </summary>
        public static double CalculateDelta(double a, double b)
        {
            double delta = (a - b) % 360.0;
            if (delta <= -180.0) delta += 360.0;
            else if (delta > 180.0) delta -= 360.0;
            return delta;
        }
    }
}
