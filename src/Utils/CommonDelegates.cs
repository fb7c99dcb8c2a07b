/*
 * Delegate signatures grouped by what they carry: plain values, game model objects and view
 * components. Several of them add the PointerEventData of the UI event that raised them, so a
 * handler can read the button, position or click count. They live in the CommonDelegates
 * namespace, so a using directive is needed to name them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Callback types shared by the game's views, controllers and managers.
/// </summary>
namespace CommonDelegates
{
	#region Basic values
	public delegate void VoidDelegate();
	public delegate void BoolDelegate(bool value);
	public delegate void FloatDelegate(float value);
	public delegate void StringDelegate(string value);
	public delegate void String2Delegate(string value1, string value2);
	/// <summary>
	/// The second argument carries whether the operation tied to the string succeeded.
	/// </summary>
	public delegate void StringBoolDelegate(string value, bool success);
	public delegate void PointerEventDelegate(PointerEventData eventData);
	/// <summary>
	/// Pairs a clip with its AudioType so a single handler can serve several kinds of audio.
	/// </summary>
	public delegate void AudioClipDelegate(AudioClip clip, AudioType type);
	#endregion

	#region Models
	public delegate void PlayerDelegate(Player player);
	public delegate void CardDelegate(Card card);
	public delegate void GameEventDelegate(AbstractGameEvent evt);
	public delegate void BattleStatsDelegate(StatisticBattle battle);
	public delegate void UnitDelegate(Unit unit);
	public delegate void UnitStackDelegate(UnitStack stack);
	/// <summary>
	/// Same payload as UnitStackDelegate plus the pointer event, for click or hover handlers.
	/// </summary>
	public delegate void UnitStackEventDelegate(UnitStack stack, PointerEventData eventData);
	public delegate void RegionDelegate(Region region);
	public delegate void RegionEventDelegate(Region region, PointerEventData eventData);
	public delegate void StructureDelegate(Structure structure);
	public delegate void MatchTransformDelegate(GameMatch match, Transform transform);
	#endregion

	#region Views
	public delegate void UnitGUIStackDelegate(GUIUnitStack stack);
	public delegate void UnitGUIStackEventDelegate(GUIUnitStack stack, PointerEventData eventData);
	public delegate void UnitGUIUnitEventDelegate(GUIUnit unit, PointerEventData eventData);
	public delegate void UnitViewDelegate(BattleUnitView unitView);
	public delegate void UnitRegionViewDelegate(RegionAnchorUnitView unitView);
	/// <summary>
	/// Reports a result flag together with the unit view it concerns.
	/// </summary>
	public delegate void UnitRegionViewBoolDelegate(RegionAnchorUnitView unitView, bool success);
	public delegate void RegionViewDelegate(RegionView regionView);
	public delegate void RegionViewEventDelegate(RegionView regionView, PointerEventData eventData);
	public delegate void RegionAnchorViewDelegate(RegionAnchorView anchorView, PointerEventData eventData);
	public delegate void StructureViewDelegate(RegionAnchorStructureView structureView);
	#endregion
}
