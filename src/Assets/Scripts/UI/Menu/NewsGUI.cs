/*
 * Shows and hides a news panel by tweening its scale to one or zero over a quarter second, and
 * makes the show button glow when the feed reader reports a new item. Any running scale tween is
 * stopped before a new one starts, so two tweens never fight.
 */
using ZalviVan.FeedReader;
using DG.Tweening;
using UnityEngine;

public class NewsGUI : MonoBehaviour
{
	[SerializeField] private FeedReaderGUI feedReader;
	[SerializeField] private Transform      newsPanel;
	[SerializeField] private GlowButton     showButton;
	private                  Tweener        scaler;
	private const            float          scalingDuration = 0.25f;
	
	
	private void Awake()
	{
		feedReader.OnNewFeedItemReceived += OnNewItemReceived;
	}
	
	
	private void OnDestroy()
	{
		feedReader.OnNewFeedItemReceived -= OnNewItemReceived;
	}
	
	
	private void OnNewItemReceived()
	{
		showButton.glow(true, 0.7f);
	}

	
	public void ShowNews()
	{
		UnityUtil.SecureKill(scaler, true);
		scaler = newsPanel.DOScale(Vector3.one, scalingDuration);
		showButton.glow(false, 0.7f);
	}
	
	
	public void HideNews()
	{
		UnityUtil.SecureKill(scaler, true);
		scaler = newsPanel.DOScale(Vector3.zero, scalingDuration);
    }
}
