using System;

namespace NCheck.Core.Util
{
    public static class LocationUtils
    {
        private const double EarthRadiusInMeters = 6371000;

        /// <summary>
        /// The distance in metres between two points on the earth (great-circle distance).
        /// </summary>
        public static double CalculateDistance(double latitude1, double latitude2, double longitude1, double longitude2)
        {
            double deltaLatitude = ToRadians(latitude2 - latitude1);
            double deltaLongitude = ToRadians(longitude2 - longitude1);
            double a = Math.Sin(deltaLatitude / 2) * Math.Sin(deltaLatitude / 2)
                + Math.Cos(ToRadians(latitude1)) * Math.Cos(ToRadians(latitude2)) * Math.Sin(deltaLongitude / 2) * Math.Sin(deltaLongitude / 2);
            return EarthRadiusInMeters * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
