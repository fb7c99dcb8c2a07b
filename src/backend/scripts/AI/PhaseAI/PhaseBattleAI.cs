/// <summary>
/// Computer player's decisions in a battle.
/// </summary>
public class PhaseBattleAI : PhaseAI {

	/// <summary>
	/// Below this ratio of its power to the enemy's, a side retreats.
	/// </summary>
	public static float retreatPowerRatio = 0.5f;

	/// <summary>
	/// Below this ratio, a side whose battle morale is nearly exhausted retreats too.
	/// </summary>
	public static float retreatLowMoralePowerRatio = 1f;

	public PhaseBattleAI () {
	}

	/// <summary>
	/// The player's side retreats when its power on the battlefield is far below the enemy's,
	/// or below it with a battle morale close to rout.
	/// </summary>
	public static bool decideRetreat (BattleController bc, Player player) {
		if (bc == null || player == null) {
			return false;
		}

		BattleRole role = bc.BattleRoleFor (player);
		if (role != BattleRole.Attacker && role != BattleRole.Defender) {
			return false;
		}

		float own = bc.RolePower (role);
		float enemy = bc.RolePower (LocalTypes.oppositeBattleRole (role));
		if (enemy <= 0f) {
			return false;
		}

		float ratio = own / enemy;
		if (ratio < retreatPowerRatio) {
			return true;
		}

		return ratio < retreatLowMoralePowerRatio && bc.BattleMorale (role) <= 1;
	}
}
