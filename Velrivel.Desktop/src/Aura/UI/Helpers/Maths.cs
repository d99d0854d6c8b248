/*
 * Euclidean distance between two Avalonia points; (0,0) and (3,4) give 5.
 */
using Avalonia;

namespace Aura.UI.Helpers
{
    public static class Maths
    {
        public static double DistanceBetweenTwoPoints(Point p1, Point p2)
            => Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));
    }
}
