/*
 * Shows a side's leader in the battle HUD. setLeader creates a non-interactive unit view sized to
 * the root's layout element, shows its domain, loads the nation flag and tints the morale label in
 * the nation colour. setMoral writes the morale value, in red when it is negative. update and
 * playSound forward to the leader view once it exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleHUDLeader : MonoBehaviour
{
    public Text moralValue = null;
    public Text moralText = null;
    public RawImage flag = null;

    public GameObject leaderRoot = null;
    protected BattleUnitView leader = null;

    #region Private & Protected

    /// <summary>
    /// Fallback size for the leader view when the root has no LayoutElement; otherwise it is
    /// replaced by that element's preferred size.
    /// </summary>
    protected Vector2 pPreferredSize = new Vector2(100f, 100f);

    #endregion

    public void setLeader(BattleRole role, Unit unit, DomainType domain)
    {
        if (unit == null) { return; }
        
        // Each call creates a new view, while a null unit leaves any previous leader in place.
        leader = BattleUnitView.create(role, unit, leaderRoot.GetComponent<RectTransform>());
        LayoutElement le = leaderRoot.GetComponent<LayoutElement>();
        if (le != null)
        {
            pPreferredSize = new Vector2(le.preferredWidth, le.preferredHeight);
        }
        leader.setAnchor(0.5f, 0.5f, 0.5f, 0.5f);
        leader.Interactable = false;
        leader.setWeakened(false);
        leader.setSize(pPreferredSize);
        leader.setScale(Vector3.one);
        leader.setPosition(new Vector3(2, -2, 0));
        leader.showDomain(domain);

        if (flag != null && unit.Nation != null)
        {
            string path = GM.currentScenario.pathToNationsGraphx(unit.Nation.flagTexture);
            flag.texture = MonoSingleton<AssetManager>.Instance.loadTexture(path, false, true, false, true, false);
        }
        if (moralText != null)
        {
            // A unit without a nation gets a white morale label.
            moralText.color = unit.Nation == null ? Color.white : unit.Nation.nationColor;
        }
    }
    public void setMoral(int moral)
    {
        if (moralValue == null) { return; }
        if (moral < 0)
        {
            changeValue(moralValue, moral, true, Color.red);
        }
        else
        {
            changeValue(moralValue, moral, true, Color.white);
        }
    }
    public void update()
    {
        if (leader != null)
        {
            leader.update(false);
        }
    }
    public void playSound(UnitSoundType type)
    {
        if (leader != null)
        {
            leader.playSound(type, true);
        }
    }

    #region Private & Protected

    /// <summary>
    /// Sets the text and colour immediately; withAnim has no effect on the result.
    /// </summary>
    protected void changeValue(Text value, int newValue, bool withAnim, Color color)
    {
        if (value == null)
        {
            return;
        }
        value.text = newValue.ToString();
        value.color = color;
    }

    #endregion
}
