using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Display basic Information (e.g. victory points) about a specific nation side.
/// </summary>
public class HUDSide : MonoBehaviour {
    /// <summary>
    /// The offset in VP to the rival.
    /// </summary>
    [SerializeField]
    protected Text vpValue;

    /// <summary>
    /// The icon for victory points.
    /// </summary>
    [SerializeField]
    protected RawImage vpIcon;

    /// <summary>
    /// The flag icon on the minimap window.
    /// </summary>
    [SerializeField]
    protected RawImage flagIcon;

    /// <summary>
    /// The player assigned to this hud side.
    /// </summary>
    public Player player{
        get;
        protected set;
    }

    public void show(bool state){
        gameObject.SetActive(state);
    }

	/// <summary>
	/// A null player leaves the previous state untouched.
	/// </summary>
	public virtual void init(Player p) {
		if(p == null) {
			return;
		}

		player = p;
        vpIcon.texture = AM.LoadTexture (GM.currentScenario.pathToScenarioGraphx(GM.currentScenario.iconVP), false);
		update ();
	}

	/// <summary>
	/// Needs init to have set player and vpValue to be assigned.
	/// </summary>
	public virtual void update(){
        vpValue.text = player.victoryPoints.ToString();
	}
}
