using System.Text;

/// <summary>
/// One-line description of what a unit is: its category (and role or rank) and its main move domain.
/// </summary>
public static class UnitSelfDescription
{
	public static string GetForUnit(Unit unit)
	{
		if (unit == null)
		{
			return string.Empty;
		}

		StringBuilder sb = new StringBuilder();
		switch (unit.Category)
		{
			case UnitCategoryType.Leader:
				sb.Append(L.str("Unit_Prop_Leader"));
				if (unit.LeaderRank != LeaderRankType.None)
				{
					sb.Append(" (").Append(LocalTypes.leaderRankToString(unit.LeaderRank)).Append(")");
				}
				break;
			case UnitCategoryType.Support:
				sb.Append(L.str("Unit_Prop_Support"));
				break;
			default:
				sb.Append(L.str("Unit_Prop_Combat"));
				if (unit.Role != UnitRoleType.None)
				{
					sb.Append(" (").Append(unit.Role.ToString()).Append(")");
				}
				break;
		}

		if (unit.MainMoveDomain != DomainType.None && unit.MainMoveDomain != DomainType.All)
		{
			sb.Append(" - ").Append(L.str(LocalTypes.domainTypeLocaString(unit.MainMoveDomain)));
		}
		return sb.ToString();
	}
}
