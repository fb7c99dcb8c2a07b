/*
 * A row showing one side's outcome. Each setter does nothing when its widget or its input is
 * missing, so that part keeps its previous value. Flag paths are resolved against
 * GM.currentScenario.
 */
using UnityEngine;
using UnityEngine.UI;

public class SideOutcomeEntry : MonoBehaviour
{
	public RawImage flag;
	public Text sideName;
	public Text description;

	public void setFlag(string path)
	{
		if (flag != null && !string.IsNullOrEmpty(path))
			flag.texture = AssetManager.Instance.loadTexture(GM.currentScenario.pathToScenarioGraphx(path), false, true, false, true);
	}

	public void setSideName(string name)
	{
		if (sideName != null && name != null)
			sideName.text = L.str(name);
	}

	public void setSideNameColor(Color c)
	{
		if (sideName != null)
			sideName.color = c;
	}

    public void setDescription(string desc)
    {
        if (description != null && desc != null)
            description.text = L.str(desc);
    }

    public void setDescriptionColor(Color c)
    {
        if (description != null)
            description.color = c;
    }
}
