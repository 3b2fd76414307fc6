using System;
using System.Collections.Generic;
using System.Linq;

public static class Search
{
    /// <summary>
    /// The catalogue objects within every bound set in searchParams. An age bound leaves out objects
    /// of unknown age.
    /// </summary>
    public static List<DSO> DoSearch(SearchParameters searchParams)
    {
        var results = new List<DSO>();
        foreach (var dso in Database.DeepSkyObjects)
        {
            if (searchParams.objectTypes != null && !searchParams.objectTypes.Contains(dso.Type))
                continue;
            if ((searchParams.minAge != null || searchParams.maxAge != null) && dso.Age == DSO.UNKNOWN_AGE)
                continue;
            if (dso.Age < searchParams.minAge || dso.Age > searchParams.maxAge)
                continue;
            if (dso.Magnitude > searchParams.maxMag || dso.Distance > searchParams.maxDist)
                continue;
            results.Add(dso);
        }
        return results;
    }

    /// <summary>
    /// The Sun and the catalogue objects with a name part equal to one of names, ignoring case.
    /// </summary>
    public static List<DSO> FindObjectsByName(string[] names)
    {
        return Database.DeepSkyObjects.Prepend(Database.sunDSO).Where(dso => dso.NameComps.Any(comp =>
            names.Any(name => string.Equals(comp, name, StringComparison.OrdinalIgnoreCase)))).ToList();
    }
}
