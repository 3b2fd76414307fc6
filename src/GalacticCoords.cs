/*
 * Mutable latitude and longitude pair; the two-argument constructor takes latitude first, then
 * longitude.
 */
using UnityEngine;

public class GalacticCoords
{
    public float Lat { get; set; }
    public float Lon { get; set; }

    public GalacticCoords()
    {
    }

    public GalacticCoords(float lat, float lon)
    {
        Lat = lat;
        Lon = lon;
    }
}
