/*
 * Builds an information panel for one deep-sky object, or for the galaxy itself when currentDSO is
 * null. Start sets the title and adds title/value rows. It picks rows by object type and by
 * whether the object is the Sun, then orders the bottom buttons and sets which toolbar buttons are
 * enabled. The Add, Center and Remove handlers call OurGalaxy, refresh the buttons and close the
 * modal. The Search Web and SkySafari handlers open URLs built from the object's names.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ObjectInfoScript : PanelScript
{
	public Button addButton;
	public Button centerButton;
	public Button removeButton;
	public GameObject contentView;   // GameObject that contains cells
	public GameObject infoCellPrefab;
	public GameObject descText;
	public GameObject toolbar;
	public GameObject searchWebButton;
	public GameObject openInSkySafariButton;
	/// <summary>
	/// A null value selects the galaxy branch in Start and SearchWebClicked, so it must be assigned
	/// before Start runs.
	/// </summary>
	public DSO currentDSO;

	/// <summary>
	/// Rows appear in call order under contentView. The prefab needs children named "Title Text"
	/// and "Value Text" with Text components. AddCell("", "") produces an empty separator row.
	/// </summary>
	void AddCell(string title, string value)
	{
		GameObject cell = Instantiate(infoCellPrefab, contentView.transform, false);
		cell.transform.Find("Title Text").GetComponent<Text>().text = title;
		cell.transform.Find("Value Text").GetComponent<Text>().text = value;
	}

	/// <summary>
	/// The interactable guard follows UpdateButtons, so nothing happens for an object that is
	/// already visible. The object is selected after the add and before the modal closes.
	/// </summary>
	public void AddToView()
	{
        if (addButton.interactable != true)
        {
            return;
        }

        OurGalaxy galaxy = OurGalaxy.instance;
		galaxy.ShowDSO(currentDSO);
		galaxy.UpdateAfterAddOrRemove();
        galaxy.SelectDSO(currentDSO);
		UpdateButtons();
		galaxy.PopModalTo(null);
	}

	/// <summary>
	/// Centering acts on the galaxy's current selection and does not pass currentDSO.
	/// </summary>
	public void CenterInView()
	{
        if (centerButton.interactable != true)
        {
            return;
        }

        OurGalaxy galaxy = OurGalaxy.instance;
        galaxy.CenterOnSelectedObject();
		galaxy.PopModalTo(null);
	}

	public void OpenInSkySafari()
	{
		// The name is percent-escaped so spaces and symbols survive in the URL; for example, a
		// space becomes %20.
		string escapedName = Uri.EscapeDataString(currentDSO.DisplayName);
        Application.OpenURL("skyobject://" + escapedName);
	}

	public void RemoveFromView()
	{
        if (removeButton.interactable != true)
        {
            return;
        }

        OurGalaxy galaxy = OurGalaxy.instance;
		galaxy.RemoveDSO(currentDSO);
		galaxy.UpdateAfterAddOrRemove();
		UpdateButtons();
		galaxy.PopModalTo(null);
	}

	public void SearchWebClicked()
	{
		string query = "";
		// For an object, the query is the combined names followed by the type string, for example
		// the names plus " Emission Nebula".
		if (currentDSO == null)
		{
			// galaxy itself was selected
			query = "Milky Way Galaxy";
		} else {
			string combinedNames = currentDSO.CreateNamesStr();
			string typeStr = TypeStrFor(currentDSO);
			query = combinedNames + " " + typeStr;
		}
		Application.OpenURL("https://duckduckgo.com/?q=" + UnityWebRequest.EscapeURL(query));
	}

	public void ShowBackButton(bool showIt)
	{
		// backButton comes from PanelScript.
		backButton.SetActive(showIt);
	}

	void Start()
	{
		string titleStr = "";
		// In the galaxy branch the toolbar is hidden, the rows are fixed text, and the description
		// is loaded from Resources path "Info/TheGalaxy" with a leading newline.
		if (currentDSO == null)
		{
			// galaxy itself was selected
			titleStr = "The Galaxy";
			toolbar.SetActive(false);
			AddCell("Names:", "The Milky Way,\nThe Galaxy");
			AddCell("Classification:", "Barred Spiral; Type Sbc");
			AddCell("Number of stars:", "~200 billion");
			AddCell("Diameter of Disk:", "100,000 light-years");
			AddCell("Distance to Center:", "26,500 light-years");
			AddCell("Disk Thickness:", "1,000 - 2,000 light-years");
			AddCell("Bulge Thickness:", "7,000 light-years");
			AddCell("Total Mass:", "~1.5 Trillion Suns");
			AddCell("Total Luminosity:", "~10 Billion Suns");
			Text descText = this.descText.GetComponent<Text>();
			TextAsset txt = (TextAsset)Resources.Load("Info/TheGalaxy");
			descText.text = "\n" + txt.text;
		}
		else
		{
			// Every string is formatted up front, but only some are added as rows, depending on
			// type and on isSun.
			const string unknown = "Unknown";
			titleStr = currentDSO.DisplayName;
			descText.SetActive(false);
            
            bool isSun = (currentDSO == Database.sunDSO);    // the Sun is kind of a special case...

			string apparentSizeStr = string.Format("{0:F2}' x {1:F2}'", currentDSO.ApparentWidth, currentDSO.ApparentHeight);
			string truePhysicalSizeStr = string.Format("{0:F2} x {1:F2} ly", currentDSO.TrueWidth, currentDSO.TrueHeight);
			string distStr = string.Format("{0:N0} ly", currentDSO.Distance);
			string apparentMagStr = (currentDSO.Magnitude == DSO.UNKNOWN_MAG ? unknown : string.Format("{0:F2}", currentDSO.Magnitude));
			string raStr = Coords.ToHhmmss(currentDSO.RA);
			string decStr = Coords.ToDdmmss(currentDSO.Dec);
			string constellStr = ConstellationData.ConstellationForAbbr(currentDSO.Constellation);
			string absoluteMagStr = (currentDSO.AbsoluteMag == DSO.UNKNOWN_MAG ? unknown : string.Format("{0:F2}", currentDSO.AbsoluteMag));
			string galacticLonStr = string.Format("{0:F1}", currentDSO.GalLon);
			string galacticLatStr = string.Format("{0:F1}", currentDSO.GalLat);
			string ageStr = (currentDSO.Age == DSO.UNKNOWN_AGE ? unknown : string.Format("{0:N0} Million years", currentDSO.Age));
			string luminosityStr;
			// A luminosity of 0 means unknown. Above 10 the value has no decimals, so 12.4 gives
			// "12 Suns"; otherwise one decimal is shown, so 3.46 gives "3.5 Suns".
			if (currentDSO.Luminosity == 0.0)
			{
				luminosityStr = unknown;
			} else if (currentDSO.Luminosity > 10f)
			{
				luminosityStr = string.Format("{0:N0} Suns", currentDSO.Luminosity); // no decimal places for really large numbers
			} else {
				luminosityStr = string.Format("{0:N1} Suns", currentDSO.Luminosity); // 1 decimal place for smaller numbers
			}
				
			(float xly, float yly, float zly) = Utility.Xyz(currentDSO);
			string distFromPlane = "";
			// The sign of z is reversed for display. z = -50 gives "50 ly above the plane", and z
			// = 0 also counts as above.
			if (zly <= 0f)
			{
				distFromPlane = string.Format("{0:N0} ly above the plane", -zly);
			} else {
				distFromPlane = string.Format("{0:N0} ly below the plane", zly);
			}

			string distFromPOVstr = "Unknown";

			// Dividing by 0.001 multiplies the camera position by 1000, giving the same scale as
			// the Xyz coordinates. A camera x of 0.5 becomes 500, and the distance is the
			// straight-line length of the difference.
			Vector3 povPos = OurGalaxy.instance.cameraComp.transform.position / 0.001f;
			float dx = povPos.x - xly;

			float dy = povPos.y - yly;
            float dz = povPos.z - zly;
            double distFromPOV = Math.Sqrt(dx * dx + dy * dy + dz * dz);
			distFromPOVstr = string.Format("{0:N0} ly", distFromPOV);

			int dsoType = currentDSO.Type;
			string type = TypeStrFor(currentDSO);
            
			AddCell("Names:", currentDSO.CreateNamesStr());
			AddCell("Type:", type);
			// The Sun skips constellation, distance from Earth, RA/Dec and galactic
			// longitude/latitude.
			if (! isSun)
			{
				AddCell("Constellation:", constellStr);
				AddCell("Distance From Earth:", distStr);
			}
			AddCell("", "");
			// STAR_TYPE skips both size rows, and OB_ASSOC_TYPE skips visual magnitude and
			// luminosity.
			if (dsoType != DSO.STAR_TYPE)
			{
				AddCell("Apparent Size:", apparentSizeStr);
			}
			if (dsoType != DSO.OB_ASSOC_TYPE)
			{
				AddCell("Visual Magnitude:", apparentMagStr);
			}
			if (! isSun)
			{
				AddCell("RA:", raStr);
				AddCell("Dec:", decStr);
                AddCell("Lon:", galacticLonStr);
                AddCell("Lat:", galacticLatStr);
			}
			AddCell("", "");
			if (dsoType != DSO.STAR_TYPE)
			{
				AddCell("True Size:", truePhysicalSizeStr);
			}
			AddCell("Absolute Magnitude:", absoluteMagStr);
			if (dsoType != DSO.OB_ASSOC_TYPE)
			{
				AddCell("Luminosity:", luminosityStr);
			}
			// Spectral type appears only for STAR_TYPE and GC_TYPE, and an empty string shows
			// "Unknown".
			if (dsoType == DSO.STAR_TYPE || dsoType == DSO.GC_TYPE)
			{
                string spectralStr = (currentDSO.SpectralType.Length == 0 ? unknown : currentDSO.SpectralType);
				AddCell("Spectral Type:", spectralStr);
			}
			// Metallicity appears for STAR_TYPE, GC_TYPE and OC_TYPE.
			switch (dsoType)
			{
				case DSO.STAR_TYPE:
				case DSO.GC_TYPE:
				case DSO.OC_TYPE:
				{
					string metallicityStr = (currentDSO.Metallicity == DSO.UNKNOWN_METALLICITY ? unknown : string.Format("{0:F2}", currentDSO.Metallicity));
					AddCell("Metallicity:", metallicityStr);
					break;
				}
			}
			// The Age row is added only for a positive age.
			if (currentDSO.Age > 0f)
			{
				AddCell("Age:", ageStr);
			}
			AddCell("Dist From Galactic Plane:", distFromPlane);
			AddCell("Dist From POV:", distFromPOVstr);
		}

		// Moving each item to last sibling in turn leaves the order as rows, description, Search
		// Web, then SkySafari when it is kept.
		descText.transform.SetAsLastSibling();
		titleObj.GetComponent<Text>().text = titleStr;
		// To make sure that "Search Web" has better chance to not be covered by the keyboard
        searchWebButton.transform.SetAsLastSibling();
		// SkySafari is offered only for an object on iPhone or macOS (player or editor); otherwise
		// the button is hidden.
		if (currentDSO != null
			&& (Application.platform == RuntimePlatform.IPhonePlayer ||
				Application.platform == RuntimePlatform.OSXPlayer   ||
				Application.platform == RuntimePlatform.OSXEditor))
		{
			openInSkySafariButton.transform.SetAsLastSibling();
		}
		else
		{
			openInSkySafariButton.SetActive(false);
        }
		UpdateButtons();
		// Recoloring runs after all rows are created so they are included.
		if (Utility.NightVision)
		{
			Utility.ColorizeForNightVision(this.gameObject);
		}
	}

	private string TypeStrFor(DSO dso)
	{
		if (dso == null)
		{
			return "";
		}

        // The display name is looked up from TypeNames by the Type index.
        string type = DSO.TypeNames[dso.Type];
        // For DN_TYPE the name is refined by the nebula code "E", "R" or "E+R"; any other code
        // keeps the table name.
        if (dso.Type == DSO.DN_TYPE)
        {
            if (currentDSO.NebulaTypeStr == "E")
            {
                type = "Emission Nebula";
            } else if (currentDSO.NebulaTypeStr == "R")
            {
                type = "Reflection Nebula";
            } else if (currentDSO.NebulaTypeStr == "E+R")
            {
                type = "Emission + Reflection Nebula";
            }
        }
        return type;
	}

	private void UpdateButtons()
	{
		// Add is enabled only while the object is hidden, and Center and Remove only while it is
		// visible. With no object, the toolbar is hidden.
		if (currentDSO != null)
		{
			Utility.SetButtonEnabled(addButton, ! currentDSO.Visible);
			Utility.SetButtonEnabled(centerButton, currentDSO.Visible);
			Utility.SetButtonEnabled(removeButton, currentDSO.Visible);
		}
		else
		{
			this.toolbar.SetActive(false);
		}
	}
}
