/// <summary>
/// Snapshot of one combatant's values in a given domain: attack and defence factors, attack and
/// defence rates of fire, and flags for whether it can fight and whether it is a leader. All fields
/// are set once by the constructor and exposed through getters with no setters.
/// </summary>
public struct CombatDomainInfos
{
	#region attributes

	private readonly DomainType pDomain;
	private readonly int pAttackFactor;
	private readonly int pAtkRateOfFire;
	private int pDefRateOfFire;
	private int pDefenseFactor;
	private readonly bool pCanFight;
	private readonly bool pIsLeader;

	#endregion


	#region accessor

	public DomainType domain { get { return this.pDomain; } }

	public int attackFactor { get { return this.pAttackFactor; } }

	public int atkRateOfFire { get { return this.pAtkRateOfFire; } }
	public int defRateOfFire { get { return this.pDefRateOfFire; } }

	public int defenseFactor { get { return this.pDefenseFactor; } }
	public bool canFight { get { return pCanFight; } }
	public bool isLeader { get { return pIsLeader; } }

	#endregion


	#region methods

	/// <summary>
	/// Argument order is attack factor, defence factor, then the attack and defence rates of fire.
	/// </summary>
	public CombatDomainInfos(DomainType domain, int attackFactor, int defenseFactor, int atkRoF, int defRoF, bool canFight, bool isLeader) {
		this.pDomain = domain;
		this.pAttackFactor = attackFactor;
		this.pDefenseFactor = defenseFactor;
		this.pCanFight = canFight;
		this.pIsLeader = isLeader;
		this.pAtkRateOfFire = atkRoF;
		this.pDefRateOfFire = defRoF;
	}

	#endregion
}
