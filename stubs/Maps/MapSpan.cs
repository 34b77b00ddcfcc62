/*
 * Stand-in for the Microsoft.Maui.Maps types that the app calls (the Microsoft.Maui.Controls.Maps
 * package is not served here): a distance, a map region around a centre and the kind of map drawn.
 */
using System;
using Microsoft.Maui.Devices.Sensors;

namespace Microsoft.Maui.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public readonly struct Distance
    {
        public Distance(double meters) => Meters = meters;

        public double Meters { get; }
        public double Kilometers => Meters / 1000;

        public static Distance FromMeters(double meters) => new Distance(meters);
        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public class MapSpan
    {
        const double EarthCircumferenceKm = 6371 * 2 * Math.PI;

        public MapSpan(Location center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = latitudeDegrees;
            LongitudeDegrees = longitudeDegrees;
        }

        public Location Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        /// <summary>Half the north-south extent of the region.</summary>
        public Distance Radius => Distance.FromKilometers(LatitudeDegrees / 2 / 360 * EarthCircumferenceKm);

        /// <summary>The region that reaches radius away from center in every direction.</summary>
        public static MapSpan FromCenterAndRadius(Location center, Distance radius)
        {
            double latitudeDegrees = radius.Kilometers / EarthCircumferenceKm * 360;
            double longitudeDegrees = radius.Kilometers / (EarthCircumferenceKm * Math.Cos(center.Latitude * Math.PI / 180)) * 360;
            return new MapSpan(center, 2 * latitudeDegrees, 2 * longitudeDegrees);
        }
    }
}
