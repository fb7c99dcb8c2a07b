/*
 * Finds stacks whose main move domain is sea but that sit in non-sea regions, and logs each one.
 * Unless checkOnly is set, each such stack is then resolved. It is killed when the region has no
 * port or the port belongs to another side; otherwise it is moved into the port. FixAllStacks runs
 * only this naval pass.
 */
using System;
using System.Collections.Generic;

public static class MapRules
{
	public static void FixAllStacks(bool checkOnly = false)
	{
		FixNavalStacks(checkOnly);
	}

	private static void FixNavalStacks(bool checkOnly=false)
	{
		Map map = GM.gameScene.map;

		RegionList regions = GM.regions.toRegionList;

		if (regions.isNullOrEmpty())
			return;

		int count = regions.Count;
		for (int i=0; i< count; i++)
		{
			Region region = regions[i];

			RegionView regionView = map.viewFor(region);

			// Sea regions and regions without a view are skipped.
			if (region == null || region.domain == DomainType.Sea || regionView == null)
				continue;

			List<RegionAnchorUnit> units = region.unitsAnchors();
			if (ListUtil.isNullOrEmpty(units))
				continue;

			int unitsCount = units.Count;
			for (int j=0; j< unitsCount; j++)
			{
				RegionAnchorUnit au = units[j];

				if (au == null || au.mainMoveDomain != DomainType.Sea)
					continue;

				UnityEngine.Debug.LogError(String.Format("Found naval stack on land: region={0} anchor={1}", region, au));

				if (!checkOnly)
				{
					// The stack's side is looked up from its nation so it can be compared with the
					// port owner's side.
					NationSide side = GM.sc.NationSides.sideFor(au.nation);

					RegionAnchorUnitView auView = regionView.viewFor(au) as RegionAnchorUnitView;

					if (!region.hasPort || region.port.structure.Side != side)
					{
						GM.sc.Units.KillStack(au.toStack);
					}
					else
					{
						// Any units returned by the port's AddStack are killed.
						UnitStack tmp = region.port.structure.AddStack(GM.sc.Units, au.toStack);
						if (tmp.isNotEmpty())
						{
							GM.sc.Units.KillStack(tmp);
						}
					}

					//View could still be present
					if (auView != null)
						auView.Destroy();
				}
			}
		}
	}
}
