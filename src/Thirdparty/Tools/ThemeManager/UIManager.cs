using System;
using UnityEngine;

/// <summary>
/// Owns the UI theme and answers the themed assets by kind (domain icons, window art, cursors, fonts).
/// </summary>
public class UIManager : MonoSingleton<UIManager>
{
	#region VARIABLES

	[SerializeField] private Theme theme;

	/// <summary>Overlay canvas of the context-information windows, set by the game scene.</summary>
	public Canvas contextInfoCanvas;
	/// <summary>Optional marker showing where a context window was anchored (debugging).</summary>
	public GameObject positionDebugMarker;

	#endregion

	#region PROPERTIES

	public Theme Theme
	{
		get
		{
			if (theme == null)
			{
				theme = Resources.Load<Theme>("Theme/Theme");
				theme.loadMissingAssets();
			}
			return theme;
		}
	}

	#endregion

	#region METHODS

	/// <summary>The entry of a theme table indexed by an enum; else the placeholder Resources/Theme/&lt;prefix&gt;_&lt;value&gt;.</summary>
	private static T themed<T>(T[] table, Enum key, string prefix) where T : UnityEngine.Object
	{
		int index = Convert.ToInt32(key);
		if (table != null && index >= 0 && index < table.Length && table[index] != null)
		{
			return table[index];
		}
		return Resources.Load<T>(string.Format("Theme/{0}_{1}", prefix, key));
	}

	public Sprite getDomainIcon(DomainType domain)
	{
		return themed(Theme.domainIcons, domain, "Domain");
	}

	public Sprite getGraphicAsset(ThemeGraphicAssetType type)
	{
		return themed(Theme.graphicAssets, type, "Graphic");
	}

	/// <summary>The icon of the unit's way of moving: immobile, motorized, move booster or heavy; null for none.</summary>
	public Sprite getMovementTypeIconForUnit(Unit unit)
	{
		if (unit == null)
		{
			return null;
		}
		if (unit.IsImmobile)
		{
			return Theme.immobileIcon;
		}
		if (unit.IsMotorized)
		{
			return Theme.motorizedIcon;
		}
		if (unit.IsMovePointsBooster)
		{
			return Theme.moveBoosterIcon;
		}
		return unit.IsHeavy ? Theme.heavyIcon : null;
	}

	/// <summary>The frames of the cursor (several frames animate it).</summary>
	public Texture2D[] getMouseCursors(CursorType type)
	{
		foreach (Theme.CursorFrames cursor in Theme.cursors)
		{
			if (cursor != null && cursor.type == type && cursor.frames != null && cursor.frames.Length > 0)
			{
				return cursor.frames;
			}
		}
		return new[] { Resources.Load<Texture2D>("Theme/Cursor_" + type) };
	}

	public ThemedFont getUITextFontForStyle(ThemeTextStyle style)
	{
		int index = (int)style;
		if (index < Theme.uiFonts.Length)
		{
			return Theme.uiFonts[index];
		}
		return new ThemedFont { font = Resources.Load<Font>("Theme/Font_" + style), style = FontStyle.Normal, size = 14 };
	}

	public ThemedTMPFont getTMPFontForStyle(ThemeTextStyle style)
	{
		int index = (int)style;
		if (index < Theme.tmpFonts.Length)
		{
			return Theme.tmpFonts[index];
		}
		return new ThemedTMPFont { font = Resources.Load<TMPro.TMP_FontAsset>("Theme/Font_" + style), style = TMPro.FontStyles.Normal, size = 14 };
	}

	#endregion
}
