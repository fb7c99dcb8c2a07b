/*
 * Holds everything the game knows about one nation: names and adjectives, textures, colors, AI
 * profiles, preferred theaters, capital, main port and airport, and a list of modificators that
 * act as national bonuses. fromDictionary loads these from parsed data or a save, but the capital,
 * port and airport come out as stubs that carry only an id. updateIdModels must be called
 * afterwards with a ScenarioController to swap those stubs, and the modificators' origin objects,
 * for the scenario's real instances. The AI profile and theater methods never edit a list in
 * place; each change builds a new list and reassigns the property. GetModifiers hands out a
 * separate copy of the modificator list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Nation:CoreModel, IModifiable
{  //the name of the nation
    public string nameM{ get; set; }
    public string nameF{ get; set; }
    public string nameAdjM{ get; set; }
    public string nameAdjF{ get; set; }

    public string tag { get;  set; }
    public string description{ get; set; }
	public string alias { get; set; }
    public string flagTexture{ get; set; }
    public string mapFlagTexture { get; set; }
    public string filterButtonTexture { get; set; }
    public string unitBackground { get; set; }
    public string boosterUnitBackground { get; private set; }
    public string stackQuantityBackground { get; set; }
    public string cardBackImage { get; set; }
    public string cardFrontImage { get; set; }
    public string treasuryAlias { get; set; }
    public string treasuryIcon { get; set; }
    public string statsUnitIcon { get; set; }
    public string hiddenUnitsTexture { get; set; }
    public string introMainImage { get; set; }
    public string introDescription{ get; set; }
    public DomainType preferedDomain { get; set; }
    /// <summary>
    /// The modifier methods below test for null and create the list on demand, so they work even if
    /// this is unset. Reads go through GetModifiers, which returns a copy.
    /// </summary>
    protected ModificatorList modificators { get; set; }

    public int navalManeuverModifier { get; set; }
    public int initialRegionCount { get; protected set; }

    public Color nationLightColor { get; set; }
    public Color nationColor { get; set; }
    public Color nationTextColor { get; set; }

	/// <summary>
	/// Replaced by a new list on every change, so a list obtained earlier from the getter keeps its
	/// old contents.
	/// </summary>
	public List<string> aiProfils { get; protected set; } //the list of strategies available to the AI
    public bool isRandom { get; protected set; } //determines whether the nation is generated randomly
    public bool hasRadar { get; protected set; }

    public List<string> hymns { get; set; }
    public List<string> predilectionTheaters { get; protected set; }

    //the capital city
    public Region capital { get; protected set; }
    /// <summary>
    /// After fromDictionary these hold stubs built from an id alone, until updateIdModels resolves
    /// them.
    /// </summary>
    public Structure mainPort { get; protected set; }
    public Structure mainAirport { get; protected set; }
    public uint aiGarrison { get; set; }

    #region Constructors
    public Nation():this(Guid.NewGuid())
    {
    }

    public Nation(Guid id):base(id)
    {
        tag = string.Empty;

        // Default names come from the id, for example "Nation" followed by the Guid text. The
        // feminine and adjective forms copy it until fromDictionary loads real names.
        nameM = "Nation" + id.ToString();
        nameF = nameM;

        alias = string.Empty;
        hymns = null;

        capital = null;
        mainPort = null;
        mainAirport = null;

        modificators = new ModificatorList();

        nameAdjM = nameM;
        nameAdjF = nameM;

        isRandom = false;
        aiProfils = null;
        aiGarrison = 10;

        description = string.Empty;
        flagTexture = string.Empty;
        statsUnitIcon = string.Empty;
        treasuryIcon = string.Empty;
        cardBackImage = string.Empty;
        treasuryAlias = string.Empty;
        mapFlagTexture = string.Empty;
        cardFrontImage = string.Empty;
        introMainImage = string.Empty;
        introDescription = string.Empty;
        hiddenUnitsTexture = string.Empty;
        filterButtonTexture = string.Empty;
        predilectionTheaters = null;
        stackQuantityBackground = string.Empty;


        unitBackground = string.Empty;
        boosterUnitBackground = string.Empty;
    }
    #endregion

    #region AI Profil
    public void addAIProfil(string profilName)
    {
        if (string.IsNullOrEmpty(profilName))
            return;

        // Copy-on-write: a fresh list is filled and assigned. Duplicates are not checked, so
        // adding the same name twice stores it twice.
        List<string> tmpProfils = null;
        if (aiProfils == null)
            tmpProfils = new List<string>();
        else
            tmpProfils = new List<string>(aiProfils);
        tmpProfils.Add(profilName);
        aiProfils = tmpProfils;
    }

    public void addAIProfil(string[] profilNames)
    {
        if (profilNames == null)
            return;
        List<string> tmpProfils = null;
        if (aiProfils == null)
            tmpProfils = new List<string>();
        else
            tmpProfils = new List<string>(aiProfils);

        // Unlike the single-name overload, entries are not checked for null or empty strings.
        tmpProfils.AddRange(profilNames);
        aiProfils = tmpProfils;
    }

    public void removeAIProfil(string profilName)
    {
        if (string.IsNullOrEmpty(profilName) || aiProfils == null)
            return;

        List<string> tmpProfils = new List<string>(aiProfils);
        // List.Remove drops only the first match. The list is reassigned even when nothing
        // matched.
        tmpProfils.Remove(profilName);
        aiProfils = tmpProfils;
    }
    #endregion

    /// <summary>
    /// Adds a modification to the nation
    /// </summary>
    /// <param name="mod"></param>
    public void AddModifier(Modificator mod)
    {
        if (modificators == null)
            modificators = new ModificatorList();
        // No duplicate check is made; the same modificator can be stored more than once.
        modificators.Add(mod);
    }

    /// <summary>
    /// Adds a list of modificators to the nation
    /// </summary>
    /// <param name="modList"></param>
    public void AddModifiers(ModificatorList modList)
    {
        if (modList == null)
            return;
        if (modificators == null)
            modificators = new ModificatorList();
        // Appends each entry of modList in order. modList itself is not kept.
        modificators.add(modList);
    }

    /// <summary>
    /// Remove a modification from the nation
    /// </summary>
    /// <param name="mod"></param>
    public void RemoveModifier(Modificator mod, bool force = false)
    {
        // ModificatorList.remove matches on effect, phase and the same origin object, not on id,
        // and removes only the first match. A non-removable entry stays unless force is true.
        if (modificators != null)
            modificators.remove(mod, force);
    }

    public void RemoveModifiers(CoreModel origin, bool force = false)
    {
        // Removes every modificator whose originObject is this exact instance, compared by
        // reference. A null origin removes nothing.
        if (modificators != null)
            modificators.remove(origin, force);
    }

    /// <summary>
    /// Remove modifications from the nation
    /// </summary>
    /// <param name="modType"></param>
    public void RemoveModifiers(ModificatorEffectType modType, bool force = false)
    {
        // Removes all modificators with this effect type, skipping non-removable ones unless force
        // is true.
        if (modificators != null)
            modificators.remove(modType, force);
    }

    /// <summary>
    /// Removes all the modification of the nation
    /// </summary>
    public void clearBonus()
    {
        // Replaces the list outright, so non-removable modificators are dropped too, unlike
        // ModificatorList.clear without force.
        modificators = new ModificatorList();
    }

    /// <summary>
    /// Gets the nation bonus
    /// </summary>
    /// <returns></returns>
    public ModificatorList GetModifiers()
    {
        // Always returns a separate ModificatorList, so adding to or removing from the result
        // leaves this nation unchanged.
        if (modificators == null)
            return new ModificatorList();
        return new ModificatorList(modificators);
    }

    #region Theaters

    public bool isPredilectionTheater(string theater)
    {
        if (predilectionTheaters == null)
            return false;
        List<string> tmpTheaters = new List<string>(predilectionTheaters);
        return tmpTheaters.Contains(theater);
    }

    public int predilectionTheatersCount
    {
        get
        {
            if(predilectionTheaters != null)
                return predilectionTheaters.Count;
            return 0;
        }
    }

    public string predilectionTheaterAtIndex(int index)
    {
        // Out-of-range indexes give an empty string rather than throwing. With two theaters, index
        // 2 returns "".
        if (predilectionTheaters == null || index < 0 || index > predilectionTheaters.Count - 1)
            return string.Empty;
        return predilectionTheaters[index];
    }    

    public void addPredilectionTheater(string theater)
    {
        List<string> tmpTheaters;
        if (predilectionTheaters == null)
            tmpTheaters = new List<string>();
        else
            tmpTheaters = new List<string>(predilectionTheaters);

        // An existing theater leaves the list as it is and does not reassign it.
        if (tmpTheaters.Contains(theater))
            return;

        tmpTheaters.Add(theater);
        predilectionTheaters = tmpTheaters;         
    }

    public void addPredilectionTheaters(string[] theaters)
    {
        List<string> tmpTheaters;
        if (predilectionTheaters == null)
            tmpTheaters = new List<string>();
        else
            tmpTheaters = new List<string>(predilectionTheaters);

        for(int i = 0, imax = theaters.Length; i < imax; i++)
        {
            // Duplicates are skipped, both against existing entries and within the array. Existing
            // {"A"} plus {"A","B","B"} gives {"A","B"}.
            if (!tmpTheaters.Contains(theaters[i]))
                tmpTheaters.Add(theaters[i]);
        }
        predilectionTheaters = tmpTheaters;
    }

    public void removePredilectionTheater(string theater)
    {
        if (predilectionTheaters == null)
            return;
        List<string> tmpTheaters = new List<string>(predilectionTheaters);
        // Reassigns only when a match was actually removed.
        if (tmpTheaters.Remove(theater))
            predilectionTheaters = tmpTheaters;        
    }

    public void removePredilectionTheaters(string[] theaters)
    {
        if (predilectionTheaters == null)
            return;
        List<string> tmpTheaters = new List<string>(predilectionTheaters);
        for(int i = 0, imax = theaters.Length; i < imax; i++)
        {
            // Each name removes only its first occurrence.
            tmpTheaters.Remove(theaters[i]);
        }
        predilectionTheaters = tmpTheaters;
    }

    public void setPredilectionTheaters(string[] theaters)
    {
        // Clearing first makes the add start from an empty list, so the result is the array with
        // duplicates removed, in its original order.
        predilectionTheaters = null;
        addPredilectionTheaters(theaters);
    }
    #endregion

    #region save
    public override Dictionary<string, System.Object> toDictionary()
    {
        // Apart from what the base class writes, this override saves only the modificators.
        Dictionary<string, System.Object> data = base.toDictionary();                                  
            
        // The modificators are nested under the "bonus" key in ModificatorList's own format, which
        // fromDictionary reads back.
        if(!Util.isNullOrEmpty(modificators))
            data["bonus"] = modificators.toDictionary();

        return data;
    }

    /// <summary>
    /// Initialize from a parsed file or from save
    /// </summary>
    /// <param name="parser">A dictionary containing all the data of a nation</param>
    public override bool fromDictionary(Dictionary<string, System.Object> parser, bool fromSave)
    {
        if (parser == null)
            return false;        

        // The base class fills its shared fields first; its return value is ignored.
        base.fromDictionary(parser, fromSave);

		// Each read passes the current value as the default, so a missing key keeps the
		// constructor default or an earlier loaded value.
		alias = ParserUtil.GetString (parser, "alias", alias);
		introMainImage= ParserUtil.GetString (parser, "introMainImage", introMainImage);

		tag = ParserUtil.GetString (parser, "tag", tag);
		flagTexture = ParserUtil.GetString (parser, "flagTexture", flagTexture);
		mapFlagTexture = ParserUtil.GetString (parser, "mapFlagTexture", mapFlagTexture);
        filterButtonTexture = ParserUtil.GetString(parser, "filterButtonTexture", filterButtonTexture);
        // The data keys differ from the property names here: unitBackGroundColorIcon fills
        // unitBackground, and stackCounterBackgTexture fills stackQuantityBackground.
        unitBackground = ParserUtil.GetString(parser, "unitBackGroundColorIcon", unitBackground);
        boosterUnitBackground = ParserUtil.GetString(parser, "boosterUnitBackGroundColorIcon", boosterUnitBackground);
        stackQuantityBackground = ParserUtil.GetString(parser, "stackCounterBackgTexture", stackQuantityBackground);
        cardBackImage = ParserUtil.GetString(parser, "cardBackImage", cardBackImage);
        cardFrontImage = ParserUtil.GetString(parser, "cardFrontImage", cardFrontImage);
        treasuryAlias = ParserUtil.GetString(parser, "treasuryAlias", treasuryAlias);
        treasuryIcon = ParserUtil.GetString(parser, "treasuryIcon", treasuryIcon);
        statsUnitIcon = ParserUtil.GetString(parser, "statsUnitIcon", statsUnitIcon);
        hiddenUnitsTexture = ParserUtil.GetString(parser, "hiddenUnitsTexture", hiddenUnitsTexture);
        introMainImage = ParserUtil.GetString(parser, "introMainImage", introMainImage);

        // Builds a Region holding only the id. A missing key keeps the previous capital.
        if (parser.ContainsKey("capitalRegion"))        
			capital = new Region (ParserUtil.GetGuid (parser, "capitalRegion", default(Guid)));
		if (parser.ContainsKey("mainPort"))
            mainPort = new Structure(ParserUtil.GetGuid(parser, "mainPort", default(Guid)));
        if (parser.ContainsKey("mainAirport"))
            mainAirport = new Structure(ParserUtil.GetGuid(parser, "mainAirport", default(Guid)));
        isRandom = ParserUtil.GetBoolean(parser, "isRandom", isRandom);
        hasRadar = ParserUtil.GetBoolean(parser, "hasRadar", hasRadar);

        // The current domain is both the string default and the fallback, so a missing key or
        // unknown name leaves it unchanged.
        preferedDomain = EnumTypes.str2EnumType<DomainType>(ParserUtil.GetString(parser, "preferedDomain", preferedDomain.ToString()), preferedDomain);

        Color color;
        // Colors are stored without "#", so "FF0000" is parsed as "#FF0000". A missing key falls
        // back to Unity's Color.ToString text, such as "RGBA(...)", which does not parse, so the
        // color is kept. The key nationColor fills nationLightColor.
        string colorString = ParserUtil.GetString(parser, "nationColor", nationLightColor.ToString());
        if (ColorUtility.TryParseHtmlString("#"+colorString, out color))
			nationLightColor = color;

		// The key nationDarkColor fills the nationColor property.
		colorString = ParserUtil.GetString(parser, "nationDarkColor", nationColor.ToString());
		if (ColorUtility.TryParseHtmlString("#"+colorString, out color))
			nationColor = color;

		colorString = ParserUtil.GetString(parser, "nationTextColor", nationTextColor.ToString());
		if (ColorUtility.TryParseHtmlString("#"+colorString, out color))
			nationTextColor = color;

        // clear() without force keeps non-removable modificators, so those survive a reload and
        // the loaded entries are appended after them.
        if (parser.ContainsKey("bonus"))
        {
            if (modificators == null)
                modificators = new ModificatorList();
            else
                modificators.clear();
            // If the value is not a string-keyed dictionary, the cast gives null,
            // ModificatorList.fromDictionary returns false, and only the kept entries remain.
            modificators.fromDictionary(parser["bonus"] as Dictionary<string, System.Object>);
        }

        initialRegionCount = ParserUtil.GetInt32(parser, "initialRegionCount", initialRegionCount);
        navalManeuverModifier = ParserUtil.GetInt32(parser, "navalManeuverModifier", navalManeuverModifier);

        // The value is assigned without deduplication. The as cast gives null unless the value is
        // a List<string>, and then predilectionTheaters becomes null.
        if (parser.ContainsKey("predilectionTheaters"))
            predilectionTheaters = parser["predilectionTheaters"] as List<string>;

        nameM = ParserUtil.GetString(parser, "nameM", nameM);
        nameF = ParserUtil.GetString(parser, "nameF", nameF);
        nameAdjM = ParserUtil.GetString(parser, "nameAdjM", nameAdjM);
        nameAdjF = ParserUtil.GetString(parser, "nameAdjF", nameAdjF);
        description = ParserUtil.GetString(parser, "description", description);
        introDescription = ParserUtil.GetString(parser, "introDescription", introDescription);

        
        // Unlike the other fields, the default here is null rather than the current value, so a
        // load without "hymns" leaves hymns null.
        hymns = ParserUtil.GetStringList(parser, "hymns", null);

        return true;
    }

    public void updateIdModels(ScenarioController sc)
    {
        // Meant to run after fromDictionary, once the scenario's regions and structures exist.
        if (sc == null)
            return;
        if(capital != null)
            capital = sc.Regions[capital.id];
        if (mainPort != null)
        {
            mainPort = sc.Structures[mainPort.id];
            // A structure that resolves but is not a port is dropped, leaving mainPort null. The
            // airport below is handled the same way.
            if (mainPort != null && !mainPort.IsPort)
                mainPort = null;
        }
        if (mainAirport != null)
        {
            mainAirport = sc.Structures[mainAirport.id];
            if (mainAirport != null && !mainAirport.IsAirport)
                mainAirport = null;
        }

        // Also resolves the modificators' origin objects, which were loaded as stubs built from
        // their saved type name and id.
        this.modificators?.updateIdModels(sc);
    }
    #endregion
}
