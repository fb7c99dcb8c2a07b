/*
 * Runs an in-game debug log panel. GLV gives static shortcuts that forward to the singleton
 * viewer. The viewer loads a row prefab for each message and parents it under root. Errors and
 * warnings get fixed colors and an icon, while plain entries use the caller's colors and no icon.
 * The panel shrinks to a 20x20 box or animates back to its earlier size, and the minimize/restore
 * button is rewired after each animation so that one click toggles the panel. The panel drops to
 * half opacity when the pointer leaves, and it deactivates itself outside debug mode.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;


public static class GLV
{
	public static void log(string msg)
	{
		MonoSingleton<GUIGameLogViewer>.Instance.log(msg);
	}


	public static void log(string msg, Color color)
	{
		MonoSingleton<GUIGameLogViewer>.Instance.log(msg, color);
	}


	public static void log(string msg, Color colorFg, Color colorBg)
	{
		MonoSingleton<GUIGameLogViewer>.Instance.log(msg, colorFg, colorBg);
	}


	public static void logError(string msg)
	{
		MonoSingleton<GUIGameLogViewer>.Instance.logError(msg);
	}


	public static void logWarning(string msg)
	{
		MonoSingleton<GUIGameLogViewer>.Instance.logWarning(msg);
	}


	public static void show(bool state)
	{
		MonoSingleton<GUIGameLogViewer>.Instance.show(state);
	}
}


[RequireComponent(typeof(CanvasGroup))]
public class GUIGameLogViewer : 
	MonoSingleton<GUIGameLogViewer>, IPointerEnterHandler, IPointerExitHandler
{
    // Game log viewer type, for customization
    protected enum GameLogViewType
    {
        None,
        Log,
        Error,
        Warning
    }

    /*
	 * Fields
	 */
    public Transform root;
	public ScrollRect scrollRect;
	public RectTransform resizeHandle;
	public Button minimizeRestore;
	public Scrollbar scrollbar;

	protected CanvasGroup cg;
	/// <summary>
	/// Captured by minimize just before shrinking and read back by restore. The startup minimize in
	/// OnSingletonAwake means it first holds the panel's initial size.
	/// </summary>
	protected Vector2 pSizeToRestore;



	protected override void OnSingletonAwake()
	{
		base.OnSingletonAwake();
		cg = GetComponent<CanvasGroup>();
		// Overwrites any ScrollRect assigned in the inspector with the component on this object,
		// which may be null.
		scrollRect = GetComponent<ScrollRect>();
		// The panel always starts collapsed.
		minimize();
    }


	void Start()
	{
		if(! SharedData.debugMode)
        {
			// Outside debug mode the whole viewer is switched off, so logged entries are not
			// displayed.
			gameObject.SetActive(false);
        }
		else if(minimizeRestore != null)
		{
			// Short-lived: when the startup shrink completes, onMinimized clears all listeners and
			// installs a restore handler.
			minimizeRestore.onClick.AddListener(() =>
			{
				minimize();
			});
		}
	}


	public void log(string msg)
	{
		addEntrySimple(GUIGameLogViewer.GameLogViewType.Log, msg, Color.white, SharedData.gameLogBgColor);
	}


	public void log(string msg, Color color)
	{
		addEntrySimple(GUIGameLogViewer.GameLogViewType.Log, msg, color, SharedData.gameLogBgColor);
	}


	public void log(string msg, Color colorFg, Color colorBg)
    {
		addEntrySimple(GUIGameLogViewer.GameLogViewType.Log, msg, colorFg, colorBg);
    }


    public void logError(string msg)
	{
		addEntrySimple(GUIGameLogViewer.GameLogViewType.Error, msg, Color.white, Color.red);
	}


	public void logWarning(string msg)
	{
		addEntrySimple(GUIGameLogViewer.GameLogViewType.Warning, msg, Color.black, Color.yellow);
	}


	public void OnPointerEnter(PointerEventData eventData)
	{
		if(cg != null)
		{
			cg.alpha = 1f;
		}
	}


	public void OnPointerExit(PointerEventData eventData)
	{
		if (cg != null)
		{
			cg.alpha = 0.5f;
		}
	}


	public void show(bool state)
    {
		if (state)
			restore();
		else
			minimize();
    }


	public void restore()
	{
		// The button stays disabled for the 0.3 s tween so that it cannot trigger a second toggle
		// mid-animation. onRestored re-enables it.
		if (minimizeRestore != null)
			minimizeRestore.enabled = false;
		RectTransform rt = GetComponent<RectTransform>();
		if (rt == null)
			return;

		if (resizeHandle != null)
			resizeHandle.gameObject.SetActive(true);

		if (scrollbar != null)
			scrollbar.enabled = true;

		// Animates back to the size saved by the last minimize.
		rt.DOSizeDelta(pSizeToRestore, 0.3f).OnComplete(onRestored);
	}

	public void minimize()
	{
		// Disabled until onMinimized re-enables it, for the same reason as in restore.
		if (minimizeRestore != null)
			minimizeRestore.enabled = false;
		RectTransform rt = GetComponent<RectTransform>();
		if (rt == null)
			return;

		pSizeToRestore = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y);

		if (scrollbar != null)
			scrollbar.enabled = false;

		if (resizeHandle != null)
			resizeHandle.gameObject.SetActive(false);

		// Shrinks to a fixed 20x20 box over 0.3 s.
		rt.DOSizeDelta(new Vector2(20, 20), 0.3f).OnComplete(onMinimized);
	}


	protected void onRestored()
	{
		if (minimizeRestore == null)
			return;

		minimizeRestore.enabled = true;
		// Clearing first leaves a single handler, so one click now minimizes.
		minimizeRestore.onClick.RemoveAllListeners();
		minimizeRestore.onClick.AddListener(() =>
		{
			minimize();
		});
	}

	protected void onMinimized()
	{
		if (minimizeRestore == null)
			return;

		minimizeRestore.enabled = true;
		minimizeRestore.onClick.RemoveAllListeners();
		// After collapsing, the same button now restores instead.
		minimizeRestore.onClick.AddListener(() =>
		{
			restore();
		});
	}

	protected void addEntrySimple(GUIGameLogViewer.GameLogViewType type, string text, Color colorFg, Color colorBg)
	{
		if (root == null)
			return;
		// Create
		string path = string.Empty;
		// Warnings and errors each get their own icon; plain log entries get an empty path, which
		// hides the icon in GUIGameLog.set.
		if(type == GameLogViewType.Warning)
        {
			path = PathGameData.IconDefaultBattleLogViewerFriendlyFire;
		}
		else if (type == GameLogViewType.Error)
		{
			path = PathGameData.IconDefaultBattleLogViewerMiss;
		} else
        {
			path = string.Empty;
        }

		GameObject go = MonoSingleton<AssetManager>.Instance.loadPrefab(PathGameData.PrefabsGameLogViewerSimple);
		if (go == null)
			return;

		// A prefab without a GUIGameLog component adds no entry.
		GUIGameLog logItem = go.GetComponent<GUIGameLog>();
		if (logItem == null)
			return;

		// Initialize
		logItem.set(text, colorFg, colorBg, path);
		// Set parent transform and initial scale
		Transform t = logItem.transform;
		// The false argument keeps local position and scale instead of preserving world values
		// under the new parent.
		t.SetParent(root, false);

		if (scrollRect != null)
		{
			// Resets the content's vertical anchored position to 0, so the view returns to its
			// starting scroll position when an entry is added.
			scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, 0f);
		}
		// The row starts at 1.2 scale and tweens to 1 over 0.2 s as a pop-in.
		t.localScale = new Vector3(1.2f, 1.2f, 1);
		t.DOScale(Vector3.one, 0.2f);
	}
}
