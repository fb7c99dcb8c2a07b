/// <summary>
/// Read-only pair of a relation type between nations and the turn number it applies to, both set
/// once in the constructor.
/// </summary>
public struct NationRelation
{
	#region attributes

	private readonly NationRelationType pType;
	private readonly int pTurn;

	#endregion


	#region accessor

	public NationRelationType type { get { return this.pType; } }
	public int turn { get { return this.pTurn; } }

	#endregion


	#region methods

	public NationRelation(NationRelationType type, int turn) {
		this.pType = type;
		this.pTurn = turn;
	}

	#endregion
}

/// <summary>
/// Read-only wrapper around a single integer for player AI properties, fixed at construction.
/// </summary>
public struct PlayerAIProperties
{
	#region attributes

	private readonly int pType;

	#endregion


	#region accessor

	public int Type { get { return this.pType; } }

	#endregion


	#region methods

	public PlayerAIProperties(int t) {
		this.pType = t;
	}

	#endregion
}
