/*
 * A pulsing halo for a selected unit. It starts at SharedData.selectedUnitHaloSize scale, then
 * loops endlessly between that scale and 1.9, each way taking half a second. Destroy stops the
 * loop and removes the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SelectedUnit : MonoBehaviour
{
	[SerializeField]
	private RawImage image;

	private Tweener tweener;

	void Awake()
	{
		transform.localScale = new Vector3(SharedData.selectedUnitHaloSize, SharedData.selectedUnitHaloSize, transform.localScale.z);
	}

	public void Start()
	{
		tweener = transform.DOScale(1.9f, 0.5f).SetLoops(-1, LoopType.Yoyo);
	}

	public void Destroy() {

		if (tweener.IsActiveAndPlaying())
		{
			tweener.Kill();
			tweener = null;
		}
		Destroy(gameObject);
	}

	public void setColor(Color c) {

		if (image != null)
		{
			image.color = c;
		}
	}
}
