using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

// Label info for constellations, within 3D space.
public class ConstLabelInfo
{
    // x, y and z are in the galaxy view (3D) coordinates.
    public float x;
    public float y;
    public float z;
    // Galactic lat and long.
    public float galLon;
    public float galLat;
    public int count;
    public string name;
    // Galaxy view (3D) label.
    public Transform gvLabelTransform;
    public TMP_Text gvLabelTextComp;
    // Sky view (2D) label.
    public RectTransform svLabelTransform;
    public Text svLabelTextComp;
}

public static class Database
{
    public static List<DSO> DeepSkyObjects { get; } = new List<DSO>();

    public static List<ConstLabelInfo> ConstellationLabels { get; } = new List<ConstLabelInfo>();

    private static readonly int[] StartIndices = new int[DSO.NUM_TYPES];
    private static readonly int[] StopIndices = new int[DSO.NUM_TYPES];

    public static DSO sunDSO = null;

    // Compute the average locations of each constellation name in the old 3D coordinates.
    private static void ComputeConstLabels()
    {
        ConstellationLabels.Clear();

        for (var i = StartIndices[DSO.STAR_TYPE]; i <= StopIndices[DSO.STAR_TYPE]; i++)
        {
            var dso = DeepSkyObjects[i];
            // x, y, z are in the 3D (galaxy view) coordinates.
            var (x, y, z) = Utility.Xyz(dso);
            var foundIndex = -1;
            var j = -1;
            foreach (var cli in ConstellationLabels)
            {
                j++;
                if (cli.name == dso.Constellation)
                {
                    foundIndex = j;
                    break;
                }
            }
            if (foundIndex < 0)
            {
                ConstellationLabels.Add(new ConstLabelInfo
                {
                    x = 0f,
                    y = 0f,
                    z = 0f,
                    name = dso.Constellation
                });
                foundIndex = ConstellationLabels.Count - 1;
            }
            ConstellationLabels[foundIndex].x += x;
            ConstellationLabels[foundIndex].y += y;
            ConstellationLabels[foundIndex].z += z;
            ConstellationLabels[foundIndex].count += 1;
        }
        // Compute the averages.
        for (var i = 0; i <= ConstellationLabels.Count - 1; i++)
        {
            float count = ConstellationLabels[i].count;
            ConstellationLabels[i].x /= count;
            ConstellationLabels[i].y /= count;
            ConstellationLabels[i].z /= count;

            // Also compute the galactic longitude and latitude.

            // We can just subtract the center coordinates for the 3D space
            // to get (x, y, z) relative to the sun.
            float x = ConstellationLabels[i].x - -26500f;
            float y = ConstellationLabels[i].y - 0f;
            float z = ConstellationLabels[i].z - -55.8f;
            var (_, theta, phi) = Utility.ConvertToSpherical(x, y, z);
            ConstellationLabels[i].galLon = (float)Coords.ToDegrees(theta);
            ConstellationLabels[i].galLat = (float)(Coords.ToDegrees(phi) - 90d);
        }
    }

    public static int CountOfType(int type)
    {
        return StopIndices[type] - StartIndices[type] + 1;
    }

    // use tick's its units are 1/10^7 second and have a minimum accuracy of 10ms
    public static double CurrentTimeInSeconds()
    {
        return DateTime.Now.Ticks / 1e7;
    }

    public static DSO FindDSOWith(int type, string namesStr, string constellation)
    {
        // Try for an exact match first.
        var namesHash = namesStr.GetHashCode();
        for (var i = StartIndices[type]; i <= StopIndices[type]; i++)
        {
            var dso = DeepSkyObjects[i];
            if (dso.Constellation != constellation) continue;
            if (dso.NamesStrHash == namesHash) return dso;
        }
        var namesComps = namesStr.Split(new[] {", "}, StringSplitOptions.None);
        var namesCompsCount = namesComps.Length;
        for (var i = StartIndices[type]; i <= StopIndices[type]; i++)
        {
            var dso = DeepSkyObjects[i];
            if (dso.Constellation != constellation) continue;
            int matchCount = 0;
            int mismatchCount = 0;

            foreach (var str in namesComps)
            {
                if (dso.NameComps.IndexOf(str) != -1)
                {
                    matchCount += 1;
                    if (2*matchCount >= namesCompsCount)
                    {
                        return dso;
                    }
                }
                else
                {
                    mismatchCount += 1;
                    if (2*mismatchCount > namesCompsCount)
                    {
                        break;
                    }
                }
            }
        }
        Debug.Log("Couldn't find match for " + namesStr);
        return null;
    }

    public static DSO GetDSO(int type, int index)
    {
        return DeepSkyObjects[StartIndices[type] + index];
    }

    public static void ReadData()
    {
        DeepSkyObjects.Clear();

        var start = CurrentTimeInSeconds();

        StartIndices[DSO.STAR_TYPE] = 0;
        ReadDataFile("Database/starData");
        StopIndices[DSO.STAR_TYPE] = DeepSkyObjects.Count - 1;

        StartIndices[DSO.OB_ASSOC_TYPE] = DeepSkyObjects.Count;
        ReadDataFile("Database/obAssocData");
        StopIndices[DSO.OB_ASSOC_TYPE] = DeepSkyObjects.Count - 1;

        StartIndices[DSO.OC_TYPE] = DeepSkyObjects.Count;
        ReadDataFile("Database/ocData");
        StopIndices[DSO.OC_TYPE] = DeepSkyObjects.Count - 1;

        StartIndices[DSO.DN_TYPE] = DeepSkyObjects.Count;
        ReadDataFile("Database/dnData");
        StopIndices[DSO.DN_TYPE] = DeepSkyObjects.Count - 1;

        StartIndices[DSO.PN_TYPE] = DeepSkyObjects.Count;
        ReadDataFile("Database/pnData");
        StopIndices[DSO.PN_TYPE] = DeepSkyObjects.Count - 1;

        StartIndices[DSO.GC_TYPE] = DeepSkyObjects.Count;
        ReadDataFile("Database/gcData");
        StopIndices[DSO.GC_TYPE] = DeepSkyObjects.Count - 1;

        StartIndices[DSO.GLX_TYPE] = DeepSkyObjects.Count;
        ReadDataFile("Database/galaxyData");
        StopIndices[DSO.GLX_TYPE] = DeepSkyObjects.Count - 1;

        ComputeConstLabels();
        var end = CurrentTimeInSeconds();
        Debug.Log($"Read {DeepSkyObjects.Count} objects in {end - start} seconds");

        sunDSO = DSO.CreateSunDSO();
    }

    private static void ReadDataFile(string filename)
    {
        int idx0 = DeepSkyObjects.Count;
        var asset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
        var text = asset.text;
        var lines = text.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries).Where((string x) => !x.StartsWith("#"));
        foreach (var str in lines)
        {
            DSO dso = new DSO();
            
            // Some DSOs don't have a size, and we don't want them on the screen, because
            // they will be huge. readFrom just skips over the size, but it still returns true,
            // because we probably do want to put them in the galaxy view or perspect view.
            // We don't want them in the sky view and top view though.
            if ((dso.ReadFrom(str) && dso.Type != (int) DSO.Types.Sun) || (dso.ApparentWidth != 0f && dso.ApparentHeight != 0f))
            {
                DeepSkyObjects.Add(dso);
            }
        }
        var objectsRead = DeepSkyObjects.Count - idx0;
        Debug.Log(string.Format("Read {0} objects from: {1}", objectsRead, filename), OurGalaxy.instance);
        Resources.UnloadAsset(asset);
    }
}
