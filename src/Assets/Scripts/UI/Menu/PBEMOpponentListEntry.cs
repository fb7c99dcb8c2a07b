using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One known e-mail opponent in the new PBEM game window: a toggle to pick it and a button to remove it.
/// </summary>
public class PBEMOpponentListEntry : MonoBehaviour
{
	public Toggle toggle;
	[SerializeField] protected Text nameText;
	[SerializeField] protected Text emailText;
	[SerializeField] protected Button deleteButton;

	public Action<PBEMOpponentListEntry> onSelectCallback;
	public Action<PBEMOpponentListEntry> onDeletedCallback;

	public string emailStr { get; protected set; }

	public void init(string name, string email)
	{
		emailStr = email;
		if (nameText != null)
		{
			nameText.text = name;
		}
		if (emailText != null)
		{
			emailText.text = email;
		}
		if (toggle != null)
		{
			toggle.onValueChanged.AddListener(onToggleChanged);
		}
		if (deleteButton != null)
		{
			deleteButton.onClick.AddListener(onDeleteClicked);
		}
	}

	/// <summary>Picks this opponent (the toggle group unpicks the others).</summary>
	public void select()
	{
		if (toggle != null && !toggle.isOn)
		{
			toggle.isOn = true;		// raises onToggleChanged
			return;
		}
		onSelectCallback?.Invoke(this);
	}

	protected void onToggleChanged(bool isOn)
	{
		if (isOn)
		{
			onSelectCallback?.Invoke(this);
		}
	}

	protected void onDeleteClicked()
	{
		onDeletedCallback?.Invoke(this);
		Destroy(gameObject);
	}
}
