/*
 * Floats a text label a set distance in one direction while fading it out. init caches the label's
 * starting position. play first resets any running animation to that position, then starts a
 * move-and-fade sequence that calls stop on completion. init must run before play, because every
 * move is relative to the cached position.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VisualEffectMovingText : VisualEffect
{
    [SerializeField] private Text text;
    [SerializeField] private Direction direction;
    [SerializeField] private float distance;

    protected Sequence tweener;

    private Vector3 initialPosition;

    public override void init()
    {
        base.init();

        initialPosition = text.rectTransform.localPosition;

        type = VisualFXType.Creation_Scale_A;
    }

    public override void play(VisualFXParams param)
    {
        this.pFXParams = param;

        // Killing a running sequence and snapping back keeps a repeated play from starting
        // half-moved.
        if (UnityUtil.IsActiveAndPlaying(tweener))
        {
            tweener.Kill();
            text.rectTransform.localPosition = initialPosition;
        }

        Vector3 dir;

        switch (direction)
        {
            case Direction.Up:
                dir = Vector2.up;
                break;
            case Direction.Down:
                dir = Vector2.down;
                break;
            case Direction.Left:
                dir = Vector2.left;
                break;
            case Direction.Right:
                dir = Vector2.right;
                break;
            // Undetermined
            default:
                // An unset direction returns before the text or colour changes.
                return;
        }

        // For example, Up with distance 40 targets initialPosition plus (0, 40, 0).
        dir *= distance;

        text.color = param.color;
        this.text.text = param.text;

        tweener = DOTween.Sequence();

        tweener.Join(
            // Movement
            text.rectTransform.DOLocalMove(initialPosition + dir, param.duration)
        ).OnComplete(stop);

        // Joined tweens run in parallel. The InExpo ease keeps the text nearly opaque until late
        // in the duration.
        tweener.Join(
            // Color
            text.DOColor(Colors.toTransparentColor(param.color), param.duration)
                .SetEase(Ease.InExpo)
        );
    }

    void OnDestroy()
    {
        // Kills a still-running sequence so it stops driving the destroyed text.
        if (UnityUtil.IsActiveAndPlaying(tweener))
        {
            tweener.Kill();
        }
    }
}
