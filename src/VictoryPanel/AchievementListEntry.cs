/*
 * Fills one achievement row. set copies the name and description, shows progress, and toggles the
 * achieved marker. Each unassigned view is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementListEntry : MonoBehaviour
{
    public RawImage image;
    public Text title;
    public Text description;
    public Text progress;

    public GameObject achieved;

    public void set(Achievement ach)
    {
        int progressionValue = ACHM.achievementValue(ach.type);

        if (title != null)
        {
            title.text = ach.name;
        }
        if (description != null)
        {
            description.text = ach.description;
        }
        if (progress != null)
        {
            // An objective of 1 shows no counter. Otherwise the text is "value/objective", for
            // example "3/10" when progress is 3 of 10.
            progress.text = (ach.objectiveValue == 1) ? string.Empty : string.Format("{0}/{1}", progressionValue, ach.objectiveValue);
        }
        if(achieved != null)
        {
            achieved.SetActive(ach.achieved);
        }
    }
}
