/*
 * Base behaviour for a GUI panel that sits on a CanvasGroup. Awake wires the optional next-phase,
 * show and hide buttons and records the panel's local scale and position, and Start fades the
 * group in, plays an opening sound and reports the panel type to GlobalManager. hideWindow and
 * showWindow tween the inner window between that recorded pose and a hidden pose. Both end in
 * hideShowComplete, which uses the shared hidden flag to toggle the show-window object and the
 * map's user interactions. Subclasses override AwakeGui and start and call the base versions.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Text;

[RequireComponent(typeof(CanvasGroup))]
public class GUIScene : MonoBehaviour
{
	/// <summary>
	/// Its onClick is assigned rather than added to, so this replaces any earlier handler; a
	/// subclass can rebind it after base.AwakeGui.
	/// </summary>
	[SerializeField]protected NextPhaseButton nextPhaseButton;
	[SerializeField]protected Button hideButton;
	[SerializeField]protected Button showButton;
	/// <summary>
	/// Read from the panel root in AwakeGui, but used in showWindow as the target pose of the inner
	/// window; setOriginalWindowState can replace both values.
	/// </summary>
	protected Vector3 originalScale;
	protected Vector3 originalPos;
    public  bool isPhaseScene { get; protected set; }
    /// <summary>
    /// Duration in seconds of every scale, fade and move tween in hideWindow and showWindow.
    /// </summary>
    protected float hideShowtimeDelay = 0.4f;
    /// <summary>
    /// When false, hideWindow snaps the window to its hidden pose and skips the tweens.
    /// </summary>
    protected bool pAnimateHide = true;
    public GameObject window;
	public GameObject darkFilter;
	public GameObject showWindowObject;
	public AudioClip openSound;
	
	/// <summary>
	/// Shared with hideShowComplete: true means the map takes input and the show-window object is
	/// visible.
	/// </summary>
	protected bool hidden;
	
	void Awake()
	{
		AwakeGui();
	}

	public virtual void AwakeGui()
	{
		if (nextPhaseButton != null)
		{
			nextPhaseButton.onClick = onNextPhase;
		}

		if (showButton != null)
		{
			// Clearing the listeners first means a repeated AwakeGui call still leaves exactly one
			// handler per button.
			showButton.onClick.RemoveAllListeners();
			showButton.onClick.AddListener(showWindow);
		}

		if (hideButton != null)
		{
			hideButton.onClick.RemoveAllListeners();
			hideButton.onClick.AddListener(hideWindow);
		}

		// These must be captured before the first showWindow, or the window would tween to a zero
		// scale and position.
		originalScale = transform.localScale;
		originalPos = transform.localPosition;
	}

	void Start()
	{
		start();
	}

	protected virtual void start()
	{
		CanvasGroup g = GetComponent<CanvasGroup>();
		if (g != null)
		{
			g.DOFade(1, 0.3f);
		}
		
		if (showWindowObject != null)
		{
			// hidden is false here unless hideWindow already ran, so the show-window object
			// normally starts inactive.
			showWindowObject.SetActive(hidden);
		}

		if (openSound != null)
		{
			MonoSingleton<SoundManager>.Instance.play(openSound, AudioType.SOUND_UI);
		}
		
		// Subclasses must set isPhaseScene in AwakeGui, before this report is sent.
		MonoSingleton<GlobalManager>.Instance.onGUISceneLoaded(this.GetType(), isPhaseScene);
	}

	protected void setOriginalWindowState (Vector3 originalPos, Vector3 originalScale)
	{
		this.originalPos    = originalPos;
		this.originalScale  = originalScale;
	}

	protected virtual void close()
	{
		MonoSingleton<GlobalManager>.Instance.sceneLoader.popScene();
		MonoSingleton<GlobalManager>.Instance?.onGUISceneClosed(this.GetType(), isPhaseScene);
	}

	protected virtual void nextPhase ()
	{
		if (GM.currentPhase.onAutoPass != null) GM.currentPhase.onAutoPass ();
	}

	public virtual void hideWindow()
	{
		CanvasGroup g = null;
		if (darkFilter != null)
		{
			darkFilter.SetActive(false);
		}
		
		hidden = true;
		
		if (window != null)
		{
			// Without a show-window object the window collapses toward (Screen.width,
			// Screen.height) in local units, such as (1920, 1080) on a full-HD screen. Otherwise
			// it shrinks into the show-window object's position.
			Vector3 dest;
			if (showWindowObject == null)
			{
				dest = new Vector3(Screen.width, Screen.height, 0);
			}
			else
			{
				dest = showWindowObject.transform.localPosition;
			}

			g = window.GetComponent<CanvasGroup>();

			if (pAnimateHide)
			{
				// The fade and the move are inserted at time 0, so all three tweens run in
				// parallel. Map input is restored only when the sequence completes.
				Sequence seq = DOTween.Sequence ();
				seq.Append (window.transform.DOScale(Vector3.zero, hideShowtimeDelay));
				if (g != null)
				{
					seq.Insert(0, g.DOFade (0, hideShowtimeDelay));
				}
				seq.Insert(0, window.transform.DOLocalMove (dest, hideShowtimeDelay));
				seq.Play().OnComplete(hideShowComplete).SetEase(Ease.Linear);
			}
			else
			{
				// The non-animated path sets the same end state directly and runs the completion
				// step at once.
				window.transform.localScale = Vector3.zero;
				g = window.GetComponent<CanvasGroup>();
				if (g != null)
				{
					g.alpha = 0.0f;
				}
				window.transform.localPosition = dest;
				hideShowComplete();
			}
		}
	}

	public virtual void showWindow()
	{
		// The flag is cleared and hideShowComplete runs before the tween starts, so map input is
		// blocked for the whole opening animation.
		hidden = false;
		hideShowComplete();

		Sequence seq = DOTween.Sequence ();
		CanvasGroup g = null;
		if (window != null)
		{
			g = window.GetComponent<CanvasGroup>();

			seq.Append(window.transform.DOScale(originalScale, hideShowtimeDelay));
			if (g != null)
			{
				seq.Insert(0, g.DOFade (1, hideShowtimeDelay));
			}
			seq.Insert(0, window.transform.DOLocalMove (originalPos, hideShowtimeDelay));
		}
		
		if (darkFilter != null)
		{
			darkFilter.SetActive(true);
		}
		// With no window the sequence is empty and only the dark filter changes.
		seq.Play().SetEase(Ease.Linear);
		
	}

	public virtual void fadeIn()
	{
		// RequireComponent guarantees the CanvasGroup is present for both fades.
		GetComponent<CanvasGroup> ().DOFade (1, SharedData.guiCommonFadeTime);
	}

	public virtual void fadeOut()
	{
		GetComponent<CanvasGroup> ().DOFade (0, SharedData.guiCommonFadeTime);
	}

	public virtual void onNextPhase ()
	{
		// The panel is popped and reported closed before the phase's auto-pass callback runs.
		close();
		nextPhase ();
	}

	protected void hideShowComplete()
	{
		if (showWindowObject != null)
		{
			showWindowObject.SetActive (hidden);
		}

		// manage the map's inputs:
		// - hidden = true the window is hidden: we set back the user interactions on the map
		// - hidden = false the window is shown: we must disable all user interactions on the map

		if (GM.gameScene != null)
		{
			// Passing hidden re-enables map interaction and air, land and sea selection when the
			// window is hidden, and disables them when it is shown.
			GM.gameScene.map.setUserInteractions(hidden, true);
			GM.gameScene.map.setAllowedSelectionDomain(hidden, DomainType.Air);
			GM.gameScene.map.setAllowedSelectionDomain(hidden, DomainType.Land);
			GM.gameScene.map.setAllowedSelectionDomain(hidden, DomainType.Sea);
		}
	}

	/// <summary>
	/// Appends one line per transform, depth first: 5 spaces per level, then the name and its
	/// component type names in parentheses. At level 2 a node is indented by 10 spaces. A null
	/// transform or builder, or a negative level, adds nothing.
	/// </summary>
	public void logHierarchy (ref StringBuilder strBuild, Transform t, int level)
	{
		if (t == null || level < 0 || strBuild == null) return;

		StringBuilder indentation = new StringBuilder();
		for (int i = 0; i < level; ++i)
		{
			indentation.Append ("     ");
		}

		string indentationString = indentation.ToString ();

		StringBuilder components = new StringBuilder();
		Component[] cList = t.GetComponents<Component> ();

		if (ListUtil.isNullOrEmpty(cList))
		{
			components.Append("no component");
		}
		else
		{
			int len = cList.Length;
			for (int i = 0; i < len; ++i)
			{
				components.AppendFormat ("{0} ", cList[i].GetType ().ToString ());
			}
		}

		strBuild.AppendLine (string.Format ("{0}{1}({2})", indentationString, t.name, components.ToString()));
	
		foreach (Transform child in t)
		{
			logHierarchy (ref strBuild, child, level + 1);
		}
	}

}
