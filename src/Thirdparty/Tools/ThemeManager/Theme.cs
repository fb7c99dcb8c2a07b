/*
 * A ScriptableObject asset that the views read for product names, colour tints, sprites, textures,
 * cursor frame sets and per-style font tables. When UIManager has no theme assigned, it loads one
 * from Resources "Theme/Theme" on first access and then calls loadMissingAssets once. That method
 * walks the public instance fields by reflection. For each single Unity object field that is still
 * empty, it loads an asset of the field's type from Resources/Theme/, named after the field. Array
 * fields, strings, colours and cursor entries stay as the asset stores them, and UIManager falls
 * back to per-entry Resources paths for those tables.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The UI theme: names and links of the product, colours, icons, fonts and cursors the views read (UIM.theme).
/// The art is loaded from Resources under "Theme/&lt;field name&gt;" when the asset does not carry it.
/// </summary>
[CreateAssetMenu]
public class Theme : ScriptableObject
{
	/// <summary>
	/// Serializable, so Unity saves and edits the entries of the cursors array inside the asset;
	/// one cursor kind can own several textures, which are played as an animation.
	/// </summary>
	[Serializable]
	public class CursorFrames
	{
		public CursorType type;
		public Texture2D[] frames;
	}

	#region PRODUCT

	/// <summary>
	/// These initializers only seed new assets; once an asset is saved, its serialized values
	/// replace them.
	/// </summary>
	public string applicationName = "Wargame";
	public string defaultScenario = "Default";
	public string defaultMainMenuMusic = "MainMenu";
	public string tutoURL = string.Empty;
	/// <summary>Key material of the activation check, one entry per check slot (see Guardian).</summary>
	public string[] guardianKeys = new string[4];

	#endregion

	#region COLOURS

	/// <summary>
	/// Main menu button tints are white with rising alpha: 0 at rest (invisible), 0.3 when
	/// selected, 0.25 when highlighted and 0.4 when pressed, while disabled is grey at 0.2.
	/// </summary>
	public Color MainMenuButtonNormalColor = new Color(1f, 1f, 1f, 0f);
	public Color MainMenuButtonHighlightedColor = new Color(1f, 1f, 1f, 0.25f);
	public Color MainMenuButtonPressedColor = new Color(1f, 1f, 1f, 0.4f);
	public Color MainMenuButtonSelectedColor = new Color(1f, 1f, 1f, 0.3f);
	public Color MainMenuButtonDisabledColor = new Color(0.5f, 0.5f, 0.5f, 0.2f);
	public Color MainMenuButtonTextColor = Color.white;
	public Color MainMenuTabColor = new Color(0.15f, 0.2f, 0.3f, 1f);
	public Color PlayerSelToggleNormalColor = new Color(1f, 1f, 1f, 0.6f);
	public Color PlayerSelToggleHighlightedColor = Color.white;
	public Color PlayerSelTogglePressedColor = new Color(0.8f, 0.8f, 0.8f, 1f);
	/// <summary>
	/// The gold used for a selected toggle (1, 0.85, 0.4) is also the in-game message title colour.
	/// </summary>
	public Color PlayerSelToggleSelectedColor = new Color(1f, 0.85f, 0.4f, 1f);
	public Color PlayerSelToggleDisabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public Color ScenarioSelToggleNormalColor = new Color(1f, 1f, 1f, 0.6f);
	public Color ScenarioSelToggleHighlightedColor = Color.white;
	public Color ScenarioSelTogglePressedColor = new Color(0.8f, 0.8f, 0.8f, 1f);
	public Color ScenarioSelToggleSelectedColor = new Color(1f, 0.85f, 0.4f, 1f);
	public Color ScenarioSelToggleDisabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public Color ScenarioSelTextColor = Color.white;
	public Color cardTitleColor = Color.black;
	public Color cardSpecialTitleColor = new Color(0.6f, 0f, 0f, 1f);
	public Color cardDescriptionColor = new Color(0.1f, 0.1f, 0.1f, 1f);
	public Color InGameMessageTitleColor = new Color(1f, 0.85f, 0.4f, 1f);
	public Color InGameMessageContentColor = Color.white;

	#endregion

	#region ICONS AND IMAGES

	/// <summary>
	/// Any icon left empty in the asset is filled by loadMissingAssets, for example attackIcon from
	/// Resources "Theme/attackIcon"; if no such asset exists, the field stays null.
	/// </summary>
	public Sprite attackIcon;
	public Sprite defenseIcon;
	public Sprite attackDefenseIcon;
	public Sprite moraleIcon;
	public Sprite unitMoveIcon;
	public Sprite unitStepsIcon;
	public Sprite stackingValueIcon;
	public Sprite forageIcon;
	public Sprite transportCostIcon;
	public Sprite transportCapacityIcon;
	public Sprite genericConnectionIcon;
	public Sprite verticalRestoreWindowButton;
	public Sprite verticalMinimizeWindowButton;
	public Sprite boosterModificatorIcon;
	public Sprite genericModificatorIcon;
	public Sprite supplyModificatorIcon;
	public Sprite leaderModificatorIcon;
	public Sprite isBoostedModificatorIcon;
	public Sprite terrainModificatorIcon;
	public Sprite voluntaryRetreatModificatorIcon;
	public Sprite missileModificatorIcon;
	public Sprite entrenchmentModificatorIcon;
	public Sprite cavalryModificatorIcon;
	public Sprite assaultModificatorIcon;
	public Sprite heavyIcon;
	public Sprite motorizedIcon;
	public Sprite immobileIcon;
	public Sprite moveBoosterIcon;
	/// <summary>
	/// Textures follow the same rule as the sprites: they are loaded by field name when empty.
	/// </summary>
	public Texture2D battleSummaryBackground;
	public Texture2D assaultSummaryBackground;
	public ArrowModelSO arrowModel;

	/// <summary>Indexed by DomainType.</summary>
	public Sprite[] domainIcons = new Sprite[0];
	/// <summary>Indexed by ThemeGraphicAssetType.</summary>
	public Sprite[] graphicAssets = new Sprite[0];
	/// <summary>
	/// Entries are not indexed by CursorType. UIManager.getMouseCursors takes the first entry whose
	/// type matches and whose frames are non-empty, so with duplicates the earlier entry wins;
	/// otherwise it loads a single "Theme/Cursor_&lt;type&gt;" texture.
	/// </summary>
	public CursorFrames[] cursors = new CursorFrames[0];
	/// <summary>Indexed by ThemeTextStyle.</summary>
	public ThemedFont[] uiFonts = new ThemedFont[0];
	/// <summary>Indexed by ThemeTextStyle.</summary>
	public ThemedTMPFont[] tmpFonts = new ThemedTMPFont[0];

	#endregion

	/// <summary>Loads every single art asset (sprite, texture, arrow model) the theme does not carry from Resources/Theme/.</summary>
	public void loadMissingAssets()
	{
		// Only public instance fields are visited, so a private serialized field would never be
		// filled here.
		foreach (FieldInfo field in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			// Array types (such as Sprite[]), strings, colours and CursorFrames are not
			// UnityEngine.Object, so they are skipped. The cast makes the null test use Unity's
			// equality, which also treats a missing or destroyed asset reference as empty.
			if (typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) && (UnityEngine.Object)field.GetValue(this) == null)
			{
				// Passing the field's type means only an asset of that type is accepted; when
				// Resources finds none it returns null, so the field is simply left empty.
				field.SetValue(this, Resources.Load("Theme/" + field.Name, field.FieldType));
			}
		}
	}
}
