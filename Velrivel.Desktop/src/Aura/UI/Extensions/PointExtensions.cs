/*
 * Adds a Point extension that hands distance calculation to
 * Helpers.Maths.DistanceBetweenTwoPoints.
 */
using Avalonia;


namespace Aura.UI.Extensions
{
    public static class PointExtensions
    {
        public static double DistanceWith(this Point p1, Point p2)
            => Helpers.Maths.DistanceBetweenTwoPoints(p1, p2);
    }
}
