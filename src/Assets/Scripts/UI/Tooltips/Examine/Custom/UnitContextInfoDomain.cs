/*
 * Displays one domain row of the unit examine window: icon and name, attack/defence values,
 * movement, and transport capacity. Awake hides every line, and each setter shows its own line
 * again. A line therefore stays hidden unless its setter is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnitContextInfoDomain : MonoBehaviour
{
	[SerializeField] protected Image domainIcon;

	[SerializeField] protected Image moveIcon;
	[SerializeField] protected Image attackDefenseIcon;
	[SerializeField] protected Image transportCapacityIcon;

	[SerializeField] protected Text domainName;
	[SerializeField] protected Text combatValues;
	[SerializeField] protected Text moveValue;
	[SerializeField] protected Text transportCapacityValue;

	[SerializeField] protected GameObject domainLine;
	[SerializeField] protected GameObject combatLine;
	[SerializeField] protected GameObject movementLine;
	[SerializeField] protected GameObject transportCostLine;
	[SerializeField] protected GameObject transportCapacityLine;

	void Awake()
	{
		if (domainLine != null)
		{
			domainLine.SetActive(false);
		}
		if (combatLine != null)
		{
			combatLine.SetActive(false);
		}
		if (movementLine != null)
		{
			movementLine.SetActive(false);
		}
		if (transportCostLine != null)
		{
			transportCostLine.SetActive(false);
		}
		if (transportCapacityLine != null)
		{
			transportCapacityLine.SetActive(false);
		}

		// Only attackDefenseIcon is checked here, so moveIcon and transportCapacityIcon must also
		// be assigned whenever it is.
		if (attackDefenseIcon != null)
		{
			attackDefenseIcon.sprite = MonoSingleton<UIManager>.Instance.Theme.attackDefenseIcon;
			moveIcon.sprite = MonoSingleton<UIManager>.Instance.Theme.unitMoveIcon;
			transportCapacityIcon.sprite = MonoSingleton<UIManager>.Instance.Theme.transportCapacityIcon;
		}
	}

	public void setDomain(DomainType domain)
	{
		// Icon
		if (domainIcon != null)
		{
			domainIcon.sprite = MonoSingleton<UIManager>.Instance.getDomainIcon(domain);
		}

		// Name
		if (domainName != null)
		{
			domainName.text = L.str(LocalTypes.domainTypeLocaString(domain));
		}

		// Line
		if (domainLine != null)
		{
			domainLine.SetActive(true);
		}
	}

	/// <summary>
	/// Each value is coloured by Colors.colorForDelta against its base value. A negative attack is
	/// shown as a dash: attack -1 with defence 3 gives "-|3", with only the 3 coloured.
	/// </summary>
	public void setCombatValues(int atkValue, int atkBaseValue, int defValue, int defBaseValue)
	{
		if (combatValues == null)
		{
			return;
		}

		// String
		if (atkValue < 0)
		{
			combatValues.text = string.Format(
				"-|{0}",
				TextUtil.toColor(defValue.ToString(), Colors.colorForDelta(defBaseValue, defValue))
			);
		}
		else
		{
			combatValues.text = string.Format(
				"{0}|{1}",
				TextUtil.toColor(atkValue.ToString(), Colors.colorForDelta(atkBaseValue, atkValue)),
				TextUtil.toColor(defValue.ToString(), Colors.colorForDelta(defBaseValue, defValue))
			);
		}

		// Line
		if (combatLine != null)
		{
			combatLine.SetActive(true);
		}
	}

	/// <summary>
	/// Shows points left over the current maximum, and only the maximum is coloured against the
	/// base maximum. For example, value 2, max 4 and base 6 gives "2/4".
	/// </summary>
	public void setMoveValue(double value, double maxValue, double baseMaxValue)
	{
		if (moveValue != null)
		{
			moveValue.text = string.Format(
				"{0}/{1}",
				value,
				TextUtil.toColor(maxValue.ToString(), Colors.colorForDelta(baseMaxValue, maxValue))
			);
		}

		if (movementLine != null)
		{
			movementLine.SetActive(true);
		}
	}

	/// <summary>
	/// Shows the movement line with the no-value symbol instead of numbers.
	/// </summary>
	public void setImmobile()
	{
		if (moveValue != null)
		{
			moveValue.text = SharedData.unitNoValueSymbol;
		}

		if (movementLine != null)
		{
			movementLine.SetActive(true);
		}
	}

	public void setInfiniteMove()
	{
		if (moveValue != null)
		{
			moveValue.text = SharedData.InfiniteSymbol;
		}

		if (movementLine != null)
		{
			movementLine.SetActive(true);
		}
	}

	/// <summary>
	/// Load is written before capacity; for example, capacity 10 with load 3 shows "3/10".
	/// </summary>
	public void setTransportCapacity(int capacity, int load)
	{
		if (transportCapacityValue != null)
		{
			transportCapacityValue.text = string.Format("{0}/{1}", load, capacity);
		}

		if (transportCapacityLine != null)
		{
			transportCapacityLine.SetActive(true);
		}
	}
}
