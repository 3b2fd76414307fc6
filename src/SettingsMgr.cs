/*
 * Holds one SettingsValues record, loads it from JSON text or a file, pushes it into the galaxy
 * scene, and saves it back as indented JSON. Loading with apply first removes every DSO of all
 * types from the scene, parses the text into the existing record field by field, then hands the
 * record to OurGalaxy.instance. Saving with fromScreen first copies the live camera, target,
 * selection and visible DSOs into the record, then serialises it. DSO types are stored in files as
 * short strings, translated both ways through a static table.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

public class SettingsMgr
{
    
    public const float LABEL_STARS_LIMIT_MIN = -2.0f;
    public const float LABEL_STARS_LIMIT_MAX = 6.0f;
    public const float LABEL_DEEP_SKY_LIMIT_MIN = 0.0f;
    public const float LABEL_DEEP_SKY_LIMIT_MAX = 20.0f;

    /// <summary>
    /// Shared record that parsing fills, saving serialises and ApplySettings passes to the galaxy.
    /// Parsing changes its fields in place, so any key absent from a file keeps whatever value the
    /// record already had.
    /// </summary>
    public SettingsValues values;

    public SettingsMgr ()
    {
        this.values = new SettingsValues ();
    }

    /// <summary>
    /// Stores the caller's object itself rather than a copy, so later edits to it by the caller
    /// also change these settings, and pushes it to the scene at once.
    /// </summary>
    public void Apply (SettingsValues newValues)
    {
        this.values = newValues;
        this.ApplySettings ();
    }
    public void ApplySettings ()
    {
        // Needs OurGalaxy.instance to exist, which is why the constructor does not call it.
        OurGalaxy.instance.ApplySettings (this.values);
    }

    public bool ReadFromDefaults ()
    {
        // WriteToDefaults builds this same path, so the name and extension must be changed in both
        // places together.
        string filePath = Path.Combine (Application.persistentDataPath, "!Defaults" + ".ourgalaxy");
        return ReadFromFile (filePath);
    }

    public bool ReadFromFile (string filePath)
    {
        return ReadFromFile (filePath, true);
    }

    public bool ReadFromFile (string filePath, bool apply)
    {
        // A missing file returns false and leaves both the record and the scene untouched.
        if (File.Exists (filePath)) {
            // Removal happens before the file is read, so if reading or parsing throws, the scene
            // is left with these objects removed.
            if (apply) OurGalaxy.instance.RemoveAllDSOsOfType (DSO.AllTypes);
            string text = File.ReadAllText (filePath);
            this.ReadFromString (text, apply);
            return true;
        }
        return false;
    }

    public void ReadFromString (string json, bool apply)
    {
        // Token stream is walked flat: every PropertyName token is matched by name wherever it
        // appears, and each matching branch reads exactly one more token as its value. Through
        // Convert, a JSON null becomes an empty string, 0 or false, and a JSON number (double or
        // long) becomes a float.
        var reader = new JsonTextReader (new StringReader (json));
        while (reader.Read ()) {
            if (reader.TokenType == JsonToken.PropertyName && reader.Value != null) {
                if ("infoStr".Equals (reader.Value) && reader.Read ()) {
                    this.values.infoStr = Convert.ToString (reader.Value);
                } else if ("cameraFieldOfView".Equals (reader.Value) && reader.Read ()) {
                    this.values.cameraFieldOfView = Convert.ToSingle (reader.Value);
                } else if ("labelArms".Equals (reader.Value) && reader.Read ()) {
                    this.values.labelArms = Convert.ToBoolean (reader.Value);
                } else if ("labelBrightStars".Equals (reader.Value) && reader.Read ()) {
                    this.values.labelBrightStars = Convert.ToBoolean (reader.Value);
                } else if ("labelBrightStarsLimit".Equals (reader.Value) && reader.Read ()) {
                    this.values.labelBrightStarsLimit = Convert.ToSingle (reader.Value);
                } else if ("labelDeepSky".Equals (reader.Value) && reader.Read ()) {
                    this.values.labelDeepSky = Convert.ToBoolean (reader.Value);
                } else if ("labelDeepSkyLimit".Equals (reader.Value) && reader.Read ()) {
                    this.values.labelDeepSkyLimit = Convert.ToSingle (reader.Value);
                } else if ("preferCommonNames".Equals (reader.Value) && reader.Read ()) {
                    this.values.preferCommonNames = Convert.ToBoolean (reader.Value);
                } else if ("scaleDSOs".Equals (reader.Value) && reader.Read ()) {
                    this.values.scaleDSOs = Convert.ToBoolean (reader.Value);
                } else if ("showAxes".Equals (reader.Value) && reader.Read ()) {
                    this.values.showAxes = Convert.ToBoolean (reader.Value);
                } else if ("showConstellationLabelsGV".Equals (reader.Value) && reader.Read ()) {
                    this.values.showConstellationLabelsGV = Convert.ToBoolean (reader.Value);
                } else if ("showConstellationLabelsSV".Equals (reader.Value) && reader.Read ()) {
                    this.values.showConstellationLabelsSV = Convert.ToBoolean (reader.Value);
                } else if ("showConstellationSectors".Equals (reader.Value) && reader.Read ()) {
                    this.values.showConstellationSectors = Convert.ToBoolean (reader.Value);
                } else if ("showDarkMatterHalo".Equals (reader.Value) && reader.Read ()) {
                    this.values.showDarkMatterHalo = Convert.ToBoolean (reader.Value);
                } else if ("showGalacticBulge".Equals (reader.Value) && reader.Read ()) {
                    this.values.showGalacticBulge = Convert.ToBoolean (reader.Value);
                } else if ("showingSkyView".Equals (reader.Value) && reader.Read ()) {
                    this.values.showingSkyView = Convert.ToBoolean (reader.Value);
                } else if ("showStellarHalo".Equals (reader.Value) && reader.Read ()) {
                    this.values.showStellarHalo = Convert.ToBoolean (reader.Value);
                } else if ("showThickDisk".Equals (reader.Value) && reader.Read ()) {
                    this.values.showThickDisk = Convert.ToBoolean (reader.Value);
                } else if ("showThinDisk".Equals (reader.Value) && reader.Read ()) {
                    this.values.showThinDisk = Convert.ToBoolean (reader.Value);
                } else if ("skyViewUserOffsetX".Equals (reader.Value) && reader.Read ()) {
                    this.values.skyViewUserOffsetX = Convert.ToSingle (reader.Value);
                } else if ("skyViewUserOffsetY".Equals (reader.Value) && reader.Read ()) {
                    this.values.skyViewUserOffsetY = Convert.ToSingle (reader.Value);
                } else if ("skyViewUserScale".Equals (reader.Value) && reader.Read ()) {
                    this.values.skyViewUserScale = Convert.ToSingle (reader.Value);
                } else if ("selectedDSO".Equals (reader.Value) && reader.Read ()) {
                    this.values.selectedDSO = Convert.ToString (reader.Value);
                } else if ("cameraX".Equals (reader.Value) && reader.Read ()) {
                    this.values.cameraX = Convert.ToSingle (reader.Value);
                } else if ("cameraY".Equals (reader.Value) && reader.Read ()) {
                    this.values.cameraY = Convert.ToSingle (reader.Value);
                } else if ("cameraZ".Equals (reader.Value) && reader.Read ()) {
                    this.values.cameraZ = Convert.ToSingle (reader.Value);
                } else if ("cameraUpX".Equals (reader.Value) && reader.Read ()) {
                    this.values.cameraUpX = Convert.ToSingle (reader.Value);
                } else if ("cameraUpY".Equals (reader.Value) && reader.Read ()) {
                    this.values.cameraUpY = Convert.ToSingle (reader.Value);
                } else if ("cameraUpZ".Equals (reader.Value) && reader.Read ()) {
                    this.values.cameraUpZ = Convert.ToSingle (reader.Value);
                } else if ("targetX".Equals (reader.Value) && reader.Read ()) {
                    this.values.targetX = Convert.ToSingle (reader.Value);
                } else if ("targetY".Equals (reader.Value) && reader.Read ()) {
                    this.values.targetY = Convert.ToSingle (reader.Value);
                } else if ("targetZ".Equals (reader.Value) && reader.Read ()) {
                    this.values.targetZ = Convert.ToSingle (reader.Value);
                } else if ("objects".Equals (reader.Value)) {
                    reader.Read ();
                    if (reader.TokenType == JsonToken.StartArray) {
                        this.ReadObjects (reader);
                    }
                } else {
                    // Only the first token of an unknown value is consumed; if that value is an
                    // object or array, its inner keys are then visited by this same loop and any
                    // known name there overwrites the top-level field.
                    Debug.Log (String.Format ("Unhandled PropertyName reading settings: {0}", reader.Value));
                    reader.Read ();
                }
            }
        }
        
        // Scene is updated once, after the whole text has been parsed.
        if (apply) {
            this.ApplySettings ();
        }
    }

    /// <summary>
    /// Must be called with the reader on a StartObject token. Reads up to the first EndObject, so
    /// an entry holding a nested object ends early. Absent fields stay null or false. Returns
    /// false, with savedDSO null, when not started on an object or when the text ends before the
    /// closing brace.
    /// </summary>
    bool ReadObject (JsonTextReader reader, out SavedDSO savedDSO)
    {
        string typeStr = null;
        string names = null;
        string constellation = null;
        bool manuallyLabeled = false;
        if (reader.TokenType == JsonToken.StartObject) {
            while (reader.Read ()) {
                if (reader.TokenType == JsonToken.EndObject) {
                    // A missing or unrecognised typeStr becomes type 0, because TypeForTypeStr
                    // finds no entry for it.
                    savedDSO = new SavedDSO (TypeForTypeStr (typeStr), names, constellation, manuallyLabeled);
                    return true;
                }
                if (reader.TokenType == JsonToken.PropertyName && reader.Value != null) {
                    if ("typeStr".Equals (reader.Value) && reader.Read ()) {
                        typeStr = Convert.ToString (reader.Value);
                    } else if ("names".Equals (reader.Value) && reader.Read ()) {
                        names = Convert.ToString (reader.Value);
                    } else if ("constellation".Equals (reader.Value) && reader.Read ()) {
                        constellation = Convert.ToString (reader.Value);
                    } else if ("manuallyLabeled".Equals (reader.Value) && reader.Read ()) {
                        manuallyLabeled = Convert.ToBoolean (reader.Value);
                    }
                }
            }
        }
        savedDSO = null;
        return false;
    }

    /// <summary>
    /// Clearing first makes an "objects" key replace the whole saved list rather than add to it.
    /// Each StartObject becomes one entry, so [{...},{...}] gives two. The first token that is not
    /// StartObject ends the loop: normally the EndArray, but a number element also stops it, and
    /// the remaining elements are then left to ReadFromString's loop.
    /// </summary>
    void ReadObjects (JsonTextReader reader)
    {
        this.values.savedDSOs.Clear ();
        while (reader.Read ()) {
            if (reader.TokenType == JsonToken.StartObject) {
                SavedDSO savedDSO;
                bool objectComplete = this.ReadObject (reader, out savedDSO);
                // Incomplete entries are dropped silently.
                if (objectComplete) {
                    this.values.savedDSOs.Add (savedDSO);
                }
            } else {
                break;
            }
        }
        return;
    }
    
    /// <summary>
    /// Writes one array entry in the shape ReadObject expects.
    /// </summary>
    void WriteObject (JsonWriter writer, SavedDSO savedDSO)
    {
        writer.WriteStartObject ();

        writer.WritePropertyName ("typeStr");
        // Types missing from the table are written as "Unknown", which reads back as 0.
        writer.WriteValue (TypeStrForType (savedDSO.Type));
        
        writer.WritePropertyName ("names");
        writer.WriteValue (savedDSO.Names);
        
        writer.WritePropertyName ("constellation");
        writer.WriteValue (savedDSO.Constellation);
        
        // Omitted when false; ReadObject starts from false, so the value survives a round trip
        // either way.
        if (savedDSO.ManuallyLabeled) {
            writer.WritePropertyName ("manuallyLabeled");
            writer.WriteValue (savedDSO.ManuallyLabeled);
        }
        
        writer.WriteEndObject ();
    }
    
    public void WriteToDefaults ()
    {
        string filePath = Path.Combine (Application.persistentDataPath, "!Defaults" + ".ourgalaxy");
        WriteToFile(filePath);
    }

    /// <summary>
    /// With fromScreen false, the record is serialised exactly as it stands, including its current
    /// savedDSOs, and the scene is not read at all.
    /// </summary>
    public void WriteToFile (string filePath, bool fromScreen = true)
    {
        StringBuilder sb = new StringBuilder ();
        StringWriter stringWriter = new StringWriter (sb);
        
        OurGalaxy ourGalaxy = OurGalaxy.instance;
        
        if (fromScreen) {
            // Camera position and up vector are saved as separate floats, matching the individual
            // keys the reader parses.
            var camTransform = ourGalaxy.cameraComp.transform;
            this.values.cameraX = camTransform.position.x;
            this.values.cameraY = camTransform.position.y;
            this.values.cameraZ = camTransform.position.z;
            this.values.cameraUpX = camTransform.up.x;
            this.values.cameraUpY = camTransform.up.y;
            this.values.cameraUpZ = camTransform.up.z;
            this.values.targetX = ourGalaxy.targetObj.transform.position.x;
            this.values.targetY = ourGalaxy.targetObj.transform.position.y;
            this.values.targetZ = ourGalaxy.targetObj.transform.position.z;
            // Selection is stored as its names string, or empty when nothing is selected.
            this.values.selectedDSO = ourGalaxy.SelectedDSO != null ? ourGalaxy.SelectedDSO.CreateNamesStr () : "";
        
            // Saved list is rebuilt from scratch and keeps only DSOs that are visible right now.
            this.values.savedDSOs.Clear ();
            foreach (DSO aDSO in Database.DeepSkyObjects) {
                if (aDSO.Visible) {
                    this.values.savedDSOs.Add (new SavedDSO (aDSO.Type, aDSO.CreateNamesStr (), aDSO.Constellation, aDSO.ManuallyLabeled));
                }
            }
        }
        
        // Disposing the writer at the end of the block flushes it into sb, so the text is taken
        // from sb only after this block closes.
        using (JsonWriter writer = new JsonTextWriter (stringWriter)) {
            writer.Formatting = Formatting.Indented;
            writer.WriteStartObject ();

            // Reader matches keys by name, so their order here is free, but each name must equal
            // the string compared in ReadFromString or that value is logged as unhandled and
            // skipped on load.
            writer.WritePropertyName ("infoStr");
            writer.WriteValue (this.values.infoStr);

            writer.WritePropertyName ("cameraFieldOfView");
            writer.WriteValue (this.values.cameraFieldOfView);
            
            writer.WritePropertyName ("labelArms");
            writer.WriteValue (this.values.labelArms);

            writer.WritePropertyName ("labelBrightStars");
            writer.WriteValue (this.values.labelBrightStars);

            writer.WritePropertyName ("labelBrightStarsLimit");
            writer.WriteValue (this.values.labelBrightStarsLimit);

            writer.WritePropertyName ("labelDeepSky");
            writer.WriteValue (this.values.labelDeepSky);

            writer.WritePropertyName ("labelDeepSkyLimit");
            writer.WriteValue (this.values.labelDeepSkyLimit);

            writer.WritePropertyName ("preferCommonNames");
            writer.WriteValue (this.values.preferCommonNames);

            writer.WritePropertyName ("scaleDSOs");
            writer.WriteValue (this.values.scaleDSOs);

            writer.WritePropertyName ("showAxes");
            writer.WriteValue (this.values.showAxes);
            
            writer.WritePropertyName ("showConstellationLabelsGV");
            writer.WriteValue (this.values.showConstellationLabelsGV);
            
            writer.WritePropertyName ("showConstellationLabelsSV");
            writer.WriteValue (this.values.showConstellationLabelsSV);
            
            writer.WritePropertyName ("showConstellationSectors");
            writer.WriteValue (this.values.showConstellationSectors);
            
            writer.WritePropertyName ("showDarkMatterHalo");
            writer.WriteValue (this.values.showDarkMatterHalo);

            writer.WritePropertyName ("showGalacticBulge");
            writer.WriteValue (this.values.showGalacticBulge);

            writer.WritePropertyName ("showingSkyView");
            writer.WriteValue (this.values.showingSkyView);

            writer.WritePropertyName ("showStellarHalo");
            writer.WriteValue (this.values.showStellarHalo);

            writer.WritePropertyName ("showThickDisk");
            writer.WriteValue (this.values.showThickDisk);

            writer.WritePropertyName ("showThinDisk");
            writer.WriteValue (this.values.showThinDisk);

            writer.WritePropertyName ("skyViewUserOffsetX");
            writer.WriteValue (this.values.skyViewUserOffsetX);

            writer.WritePropertyName ("skyViewUserOffsetY");
            writer.WriteValue (this.values.skyViewUserOffsetY);

            writer.WritePropertyName ("skyViewUserScale");
            writer.WriteValue (this.values.skyViewUserScale);

            writer.WritePropertyName ("selectedDSO");
            writer.WriteValue (this.values.selectedDSO);

            writer.WritePropertyName ("cameraX");
            writer.WriteValue (this.values.cameraX);

            writer.WritePropertyName ("cameraY");
            writer.WriteValue (this.values.cameraY);

            writer.WritePropertyName ("cameraZ");
            writer.WriteValue (this.values.cameraZ);

            writer.WritePropertyName ("cameraUpX");
            writer.WriteValue (this.values.cameraUpX);

            writer.WritePropertyName ("cameraUpY");
            writer.WriteValue (this.values.cameraUpY);

            writer.WritePropertyName ("cameraUpZ");
            writer.WriteValue (this.values.cameraUpZ);

            writer.WritePropertyName ("targetX");
            writer.WriteValue (this.values.targetX);

            writer.WritePropertyName ("targetY");
            writer.WriteValue (this.values.targetY);

            writer.WritePropertyName ("targetZ");
            writer.WriteValue (this.values.targetZ);

            // Key is followed by an array of entries, which is what the "objects" branch requires
            // before it calls ReadObjects.
            writer.WritePropertyName ("objects");
            writer.WriteStartArray ();
            foreach (SavedDSO savedDSO in this.values.savedDSOs) {
                this.WriteObject (writer, savedDSO);
            }
            writer.WriteEndArray ();
            
            writer.WriteEndObject();
        }
        
        // The whole JSON is built in memory first, so the file is only written once serialisation
        // has finished; a write failure is logged and then rethrown to the caller.
        try {
            File.WriteAllText (filePath, sb.ToString ());
        } catch (Exception ex) {
            Debug.Log (ex);
            throw;
        }
    }
    
    /// <summary>
    /// One table serves both directions. Lookups scan it in order and the first match wins, so a
    /// duplicate key or name would resolve to its earliest entry.
    /// </summary>
    private static Tuple<int, string>[] dsoTypeMap = {
        new Tuple<int, string>(DSO.STAR_TYPE, "Star"),
        new Tuple<int, string>(DSO.OB_ASSOC_TYPE, "OB"),
        new Tuple<int, string>(DSO.OC_TYPE, "OC"),
        new Tuple<int, string>(DSO.DN_TYPE, "DN"),
        new Tuple<int, string>(DSO.PN_TYPE, "PN"),
        new Tuple<int, string>(DSO.GC_TYPE, "GC"),
        new Tuple<int, string>(DSO.GLX_TYPE, "Glx"),
    };
    
    /// <summary>
    /// Exact, case-sensitive comparison: "OC" gives DSO.OC_TYPE, while "oc", null or "Unknown"
    /// match no entry and give 0.
    /// </summary>
    public int TypeForTypeStr (string typeStr)
    {
        foreach (Tuple<int, string> kv in dsoTypeMap) {
            if (kv.Item2 == typeStr) {
                return kv.Item1;
            }
        }
        return 0;
    }
    
    /// <summary>
    /// Any type not in the table, including 0, gives "Unknown".
    /// </summary>
    public string TypeStrForType (int type)
    {
        foreach (Tuple<int, string> kv in dsoTypeMap) {
            if (kv.Item1 == type) {
                return kv.Item2;
            }
        }
        return "Unknown";
    }

}
