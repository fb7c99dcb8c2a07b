/*
 * Builds a rich-text list of bonuses and maluses, one line each, green for bonuses and red for
 * maluses. After each addition the whole accumulated text is written back to the label.
 * setBonusList clears the builder and refills it from a modifier list.
 */
using UnityEngine;
using System.Text;
using UnityEngine.UI;

public class GUISiegeBonusList : MonoBehaviour {
  public Text bonusListText;

  protected StringBuilder bonusList;

  /// <summary>
  /// The sign comes from value and the magnitude from its absolute value. For example, ("Walls", 5)
  /// gives "Walls +5", -3 gives "Walls -3" and 0 gives "Walls -0", all in green.
  /// </summary>
  public void addPositiveBonus(string description, int value) {
    if (bonusListText == null) {
      return;
    }

    if (bonusList == null) {
      bonusList = new StringBuilder();
    }

    bonusList.AppendLine(string.Format("<color={0}>{1} {2}{3}</color>", "green", description, (value > 0 ? "+" : "-"), Mathf.Abs(value).ToString()));
    
    bonusListText.text = bonusList.ToString();
  }

  public void addPositiveBonus(string bonus) {
    if (bonusListText == null) {
      return;
    }

    if (bonusList == null) {
      bonusList = new StringBuilder();
    }

    bonusList.AppendLine(string.Format("<color={0}>{1}</color>", "green", bonus));
    
    bonusListText.text = bonusList.ToString();
  }

  public void addNegativeBonus(string description, int value) {
    if (bonusListText == null) {
      return;
    }

    if (bonusList == null) {
      bonusList = new StringBuilder();
    }

    bonusList.AppendLine(string.Format("<color={0}>{1} {2}{3}</color>", "red", description, (value > 0 ? "+" : "-"), Mathf.Abs(value).ToString()));
    
    bonusListText.text = bonusList.ToString();
  }


  public void addNegativeBonus(string bonus) {
    if (bonusListText == null) {
      return;
    }

    if (bonusList == null) {
      bonusList = new StringBuilder();
    }

    bonusList.AppendLine(string.Format("<color={0}>{1}</color>", "red", bonus));
    
    bonusListText.text = bonusList.ToString();
  }

  /// <summary>
  /// The builder is emptied first so that earlier entries do not pile up. Malus entries go to the
  /// red list and every other type to the green one.
  /// </summary>
  public void setBonusList(ModificatorList list) {
    if (list == null) {
      return;
    }

    if (bonusList != null) {
      bonusList.Remove(0, bonusList.Length);
    }

    for (int i = 0, count = list.count; i < count; i++) {
      if (list[i].type == ModificatorType.Malus) {
        addNegativeBonus(list[i].description, list[i].valueAsInt());
      } else {
        addPositiveBonus(list[i].description, list[i].valueAsInt());
      }
    }
  }
}
