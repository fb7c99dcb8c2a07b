/*
 * Draws a vertical life bar for a unit stack, sized by the stack's maximum combat steps and split
 * and colored by steps lost versus steps remaining. Bar height is measured against a life density
 * shared by every bar. That density is computed lazily on the first update call, from the terrain
 * with the highest stacking and the unit with the most life, and then cached in a static field.
 */
using UnityEngine;
using UnityEngine.UI;

public class StackLifeBarView : MonoBehaviour
{
    public RectTransform rectTransform;
    public GameObject lifeGO;
    public GameObject lostLifeGO;
    public Image lifeImage;
    public LayoutElement lostLifeLE;
    public LayoutElement remainingLifeLE;

    private const float minSize = 0.25f;
    private const float maxSize = 1f;
    private const float defaultHighestLifeDensity = 25f;
    
    /// <summary>
    /// -1 means "not yet computed". Once set, the value is never recomputed, so later changes to
    /// terrains or units do not affect it.
    /// </summary>
    private static float highestLifeDensity = -1f;

    private static void ComputeHighestLifeDensity()
    {
        if (highestLifeDensity > -1f)
            return;

        if (GM.terrains.terrainWithHigherStacking == null || GM.units.UnitWithMostLife == null)
        {
            highestLifeDensity = defaultHighestLifeDensity;
            return;
        }
        // A StackingValue of 0 is replaced by 1 so the division below cannot divide by zero.
        int c = GM.units.UnitWithMostLife.StackingValue == 0 ? 1 : GM.units.UnitWithMostLife.StackingValue;
        // Example: stackingLimit 10, StepsMax 6 and StackingValue 2 give (10 * 6 / 2) / 2 = 15.
        highestLifeDensity = (GM.terrains.terrainWithHigherStacking.stackingLimit * GM.units.UnitWithMostLife.StepsMax / (float)c) / 2f;
    }


    public void update(UnitStack stack, NationSide side)
    {
        if (highestLifeDensity == -1f)
            ComputeHighestLifeDensity();

        if (stack == null || side == null)
            return;

        int stepsMax = stack.withCategory(UnitCategoryType.Combat).stepsMax;
        int stepsCurrent = stack.withCategory(UnitCategoryType.Combat).stepsCurrent;

        if (stepsMax == 0)
        {
            lifeGO.SetActive(false);
            return;
        }

        //active only when all steps are lost or when belongs to current player
        if (stepsCurrent == 0 || (GM.currentPlayer.nationSide == side && GM.currentPlayer.isHuman))
        {
            lifeGO.SetActive(true);

            // Example: with the default density of 25, a stack of 5 max steps gives 0.2, which is
            // clamped up to 0.25; a stack of 30 steps is clamped down to 1.
            float percMax = stepsMax / highestLifeDensity;
            percMax = Mathf.Clamp(percMax, minSize, maxSize);

            rectTransform.anchorMax = new Vector2(1f, percMax);
            rectTransform.sizeDelta = Vector2.zero;

            if (stepsMax > stepsCurrent)
            {
                lostLifeGO.SetActive(true);
                // The two flexible heights split the bar in proportion to steps: with 4 max and 1
                // current, the lost part gets 3 and the remaining part gets 1.
                lostLifeLE.flexibleHeight = stepsMax - stepsCurrent;
                remainingLifeLE.flexibleHeight = stepsCurrent;
            }
            else
            {
                lostLifeGO.SetActive(false);
            }

            if (lifeImage != null)
                lifeImage.color = computeColor((float)stepsCurrent / stepsMax);
        }
        else
        {
            lifeGO.SetActive(false);
        }
    }

    public static Color computeColor(float value)
    {
        // Values below one half blend red toward orange; values from one half up blend orange
        // toward green. Example: 0.25 lands halfway between red and orange.
        float perC = Mathf.Clamp(value, 0f, 1f);

        if (perC < 0.5f)
            return Color.Lerp(Color.red, Colors.Orange, (perC * 2));
        else
            return Color.Lerp(Colors.Orange, Color.green, (perC - 0.5f) * 2);
    }
}
