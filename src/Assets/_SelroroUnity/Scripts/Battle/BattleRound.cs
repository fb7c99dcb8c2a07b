/// <summary>
/// Battle round enriched with decided outcomes (who shot, defender force etc.)
/// </summary>
public class BattleRound
{
	public BattleRound()
	{
		attackerShooters = new UnitStack();
		attackerTargets = new UnitStack();
		defenderShooters = new UnitStack();
		defenderTargets = new UnitStack();
	}

	public BattleRoundType type;
	public BattleRole shootingRoles;
	public UnitStack attackerShooters; // total stack of attacker, independent from roles (cap and cas always fire
	public UnitStack defenderShooters; // total stack of defenders, independent from roles (cap and cad always fire)
	public UnitStack attackerTargets; // target of attacker only shooting
	public UnitStack defenderTargets; // target of defender only shooting
	public int number; // Second shooting etc
	public bool isMain;
	public bool isLast;
	public bool shotsDone;
	public bool cardsDone;

	/// <summary>
	/// Both properties drop units ignored for battle, and they yield null when the underlying stack
	/// is null.
	/// </summary>
	public UnitStack attackerActualShooters { get { return attackerShooters?.withoutIgnoredForBattle(); } }
	public UnitStack defenderActualShooters { get { return defenderShooters?.withoutIgnoredForBattle(); } }

	public bool executable = true;

	/// <summary>
	/// Returns null for any role other than exactly Attacker or Defender, including Both and None.
	/// </summary>
	public UnitStack shooters(BattleRole role)
	{
		if (role == BattleRole.Attacker) return attackerShooters;

		if (role == BattleRole.Defender) return defenderShooters;

		return null;
	}

	/// <summary>
	/// Same role mapping as shooters, and likewise null for combined or empty roles.
	/// </summary>
	public UnitStack targets(BattleRole role)
	{
		if (role == BattleRole.Attacker) return attackerTargets;

		if (role == BattleRole.Defender) return defenderTargets;

		return null;
	}
}
