/*
 * Shows a coloured halo on a RawImage, scaled in Awake to the shared halo size while keeping its z
 * scale. The colour is set fully opaque, and can optionally pulse through a DOTween colour tween.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

public class HighlightedUnit : MonoBehaviour
{
    public float highlightDuration = 0.8f;

    public Color highlightColor = new Color(0f, 1f, 0f, 1f);

    private void Awake()
    {
        base.transform.localScale = new Vector3(SharedData.selectedUnitHaloSize, SharedData.selectedUnitHaloSize, base.transform.localScale.z);
    }

    private void Start()
    {
        base.GetComponent<RawImage>().color = new Color(this.highlightColor.r, this.highlightColor.g, this.highlightColor.b, 1f);
    }

    public void setColor(Color c)
    {
        this.highlightColor = c;
        RawImage component = base.GetComponent<RawImage>();
        component.DOKill(true);
        component.color = new Color(this.highlightColor.r, this.highlightColor.g, this.highlightColor.b, 1f);
    }

    /// <summary>
    /// Any running tween is completed and killed first. Flashing fades alpha from opaque to zero
    /// and back (Yoyo) over highlightDuration per loop; in DOTween, numLoops of -1 repeats forever.
    /// onEnd is attached only when flashing starts.
    /// </summary>
    public void setFlashing(bool flashing, int numLoops, TweenCallback onEnd = null)
    {
        RawImage component = base.GetComponent<RawImage>();
        component.DOKill(true);
        if (flashing)
        {
            Tweener tweener = component.DOColor(new Color(this.highlightColor.r, this.highlightColor.g, this.highlightColor.b, 0f), this.highlightDuration).SetLoops(numLoops, LoopType.Yoyo);
            if (onEnd != null)
            {
                tweener.OnComplete(onEnd);
            }
        }
    }
}
