/*
 * Shows a modal message box whose content comes from the AlertManager singleton. Start copies its
 * title, message, button layout, box type and callbacks into this component, and Update keeps the
 * message text in step while the box is open. The OK and Cancel handlers do not call their
 * callbacks. They record the chosen one and pop the box's scene. OnDestroy resets AlertManager and
 * only then runs the recorded callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GUIMessageBox : MonoBehaviour
{
    public Text title;
    public Text message;
    public GameObject okButton;
    public GameObject cancelButton;
    public GameObject dontShowButton;
    public AudioClip onShowClip;

    /// <summary>
    /// Not serialized, so any Inspector value is ignored; Start overwrites it from AlertManager.
    /// </summary>
    [NonSerialized]
    public MsBoxButtonsType buttonType;
    public MsBoxType msBoxType;

    public SimpleMsBoxEvent onOk;
    public SimpleMsBoxEvent onCancel;
    public BooleanMsBoxEvent onDontShowNextTime;

    /// <summary>
    /// Holds the OK or Cancel callback picked by a button handler until OnDestroy runs it; stays
    /// null when the picked callback was null.
    /// </summary>
    protected SimpleMsBoxEvent destroyCallback;

    public GameObject darkFilter;

    protected void Awake()
    {
        // Clears the title before the first frame, so text stored in the prefab is not shown
        // before Start fills or hides it.
        if (title != null)
        {
            title.text = string.Empty;
        }
    }

    protected void Start()
    {
        if (title != null)
        {
            // An empty AlertManager title hides the title object instead of showing a blank label;
            // the message below follows the same rule.
            if (TextUtil.isNullOrEmpty(MonoSingleton<AlertManager>.Instance.title))
            {
                title.gameObject.SetActive(false);
            }
            else
            {
                title.text = MonoSingleton<AlertManager>.Instance.title;
                title.gameObject.SetActive(true);
            }
        }
        if (message != null)
        {
            if (TextUtil.isNullOrEmpty(MonoSingleton<AlertManager>.Instance.message))
            {
                message.gameObject.SetActive(false);
            }
            else
            {
                message.text = MonoSingleton<AlertManager>.Instance.message;
                message.gameObject.SetActive(true);
            }
        }
        buttonType = MonoSingleton<AlertManager>.Instance.buttonType;
        msBoxType = MonoSingleton<AlertManager>.Instance.msType;
        // Each callback is copied only when AlertManager supplies one, so a null there keeps any
        // callback already assigned on this component.
        if (MonoSingleton<AlertManager>.Instance.onOk != null)
        {
            onOk = MonoSingleton<AlertManager>.Instance.onOk;
        }
        if (MonoSingleton<AlertManager>.Instance.onCancel != null)
        {
            onCancel = MonoSingleton<AlertManager>.Instance.onCancel;
        }
        // The don't-show toggle is visible only when a handler exists for it.
        if (MonoSingleton<AlertManager>.Instance.onDontShow != null)
        {
            onDontShowNextTime = MonoSingleton<AlertManager>.Instance.onDontShow;
            dontShowButton.SetActive(true);
        }
        else
        {
            dontShowButton.SetActive(false);
        }
        // A blocking box shows neither button. Otherwise Cancel appears for the OK_CANCEL layout
        // or whenever a cancel callback was supplied, so an OK-only layout with onCancel set still
        // shows Cancel.
        if (msBoxType == MsBoxType.BLOCKING)
        {
            cancelButton?.SetActive(false);
            okButton?.SetActive(false);
        }
        else
        {
            okButton?.SetActive(true);
            cancelButton?.SetActive(buttonType == MsBoxButtonsType.OK_CANCEL || onCancel != null);
        }
        if (darkFilter != null)
        {
            darkFilter.SetActive(true);
        }
        if (onShowClip != null)
        {
            SM.playUI(onShowClip);
        }
    }

    private void Update()
    {
        // Compared every frame, so a message changed on AlertManager while the box is open is
        // reflected here.
        if (message != null && message.text != MonoSingleton<AlertManager>.Instance.message)
        {
            message.text = MonoSingleton<AlertManager>.Instance.message;
        }
    }

    public void onOkButton()
    {
        if (onOk != null)
        {
            // Not invoked here; OnDestroy runs the stored callback.
            destroyCallback = onOk;
        }
        if (darkFilter != null)
        {
            darkFilter.SetActive(false);
        }
        MonoSingleton<GlobalManager>.Instance.sceneLoader.popScene(gameObject.scene);
    }

    public void onCancelButton()
    {
        if (onCancel != null)
        {
            destroyCallback = onCancel;
        }
        if (darkFilter != null)
        {
            darkFilter.SetActive(false);
        }
        MonoSingleton<GlobalManager>.Instance.sceneLoader.popScene(gameObject.scene);
    }

    public void OnDestroy()
    {
        if (MonoSingleton<AlertManager>.Instance != null)
        {
            MonoSingleton<AlertManager>.Instance.reset();
        }
        onOk = null;
        onCancel = null;
        onDontShowNextTime = null;

        // The callback is moved to a local and the field cleared before invoking, and it runs
        // after AlertManager.reset, so state a callback sets on AlertManager (such as a new alert)
        // is not wiped by this reset.
        SimpleMsBoxEvent sme = destroyCallback;
        destroyCallback = null;
        sme?.Invoke();
    }

    public void onDontShowToggle(bool value)
    {
        if (onDontShowNextTime != null)
            onDontShowNextTime(value);
    }
}
