/*
 * Fills a unit's context window with one view per modificator on the unit. Init first destroys the
 * views made by the previous call, then instantiates the prefab under the container for every
 * modificator except HiddenAlteration ones. It shows the noModificator object only when no view
 * was made.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// List of the modificators that apply to a unit, one ModificatorView each, in the unit's context window.
/// </summary>
public class UnitContextInfoModificators : MonoBehaviour
{
	[SerializeField] protected ModificatorView modificatorPrefab;
	[SerializeField] protected Transform container;
	[SerializeField] protected GameObject noModificator;

	protected readonly List<ModificatorView> pViews = new List<ModificatorView>();

	public void Init(Unit unit)
	{
		clear();
		// Without a container, the views are parented to this object.
		Transform parent = container != null ? container : transform;
		if (unit != null && unit.ModificatorList != null && modificatorPrefab != null)
		{
			foreach (Modificator m in unit.ModificatorList)
			{
				if (m == null || m.effect == ModificatorEffectType.HiddenAlteration)
				{
					continue;
				}
				// Combat modificators are drawn in the CombatFactor family, and every other effect
				// in Other.
				ModificatorEffectFamily family = Modificator.isCombatModificator(m.effect)
					? ModificatorEffectFamily.CombatFactor
					: ModificatorEffectFamily.Other;
				ModificatorView view = Instantiate(modificatorPrefab, parent, false);
				view.gameObject.SetActive(true);
				view.Init(m, BattleRole.None, family);
				pViews.Add(view);
			}
		}
		if (noModificator != null)
		{
			noModificator.SetActive(pViews.Count == 0);
		}
	}

	protected void clear()
	{
		for (int i = 0; i < pViews.Count; i++)
		{
			if (pViews[i] != null)
			{
				Destroy(pViews[i].gameObject);
			}
		}
		pViews.Clear();
	}
}
