/*
 * A UI Text that grows by 0.15 on each axis over 0.1 seconds with a DOTween scale tween while the
 * pointer is over it, and shrinks back on exit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class HoverableText : Text, IPointerEnterHandler, IPointerExitHandler
{

	#region protected members
	protected Vector3 scaleOrigin = Vector3.one;
	protected readonly Vector3 scaleDelta = new Vector3(0.15f, 0.15f, 0.15f);
	#endregion

	#region Unity callbacks
	protected override void Start()
	{
		base.Start();

		// The resting scale is read in Start so the hover target is relative to the scale set in
		// the scene; for example, a scale of 2 grows to 2.15.
		scaleOrigin = transform.localScale;
	}
	#endregion

	#region IPointerEnterHandler implementation
	public void OnPointerEnter(PointerEventData eventData)
	{
		transform.DOScale(scaleOrigin + scaleDelta, 0.1f);
	}
	#endregion

	#region IPointerExitHandler implementation
	public void OnPointerExit(PointerEventData eventData)
	{
		transform.DOScale(scaleOrigin, 0.1f);
	}
	#endregion
}
