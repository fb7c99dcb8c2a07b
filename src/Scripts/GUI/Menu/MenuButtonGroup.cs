/*
 * Remembers which MainMenuButton among its children was selected last, and restores that selection
 * when the menu is shown again, falling back to firstSelected. Awake wires every child button,
 * inactive ones included, to onButtonSelected, and SelectButton sets both the remembered button
 * and the event system's selection directly.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuButtonGroup : MonoBehaviour {

	public MainMenuButton firstSelected;

	protected MainMenuButton lastSelected;

	private EventSystem eventSystem;

	private void Awake()
	{
		// The event system is captured once; if none is current at Awake, onMenuShown and
		// SelectButton do nothing.
		eventSystem = EventSystem.current;
		MainMenuButton[] buttons = GetComponentsInChildren<MainMenuButton>(true);

		if (!ListUtil.isNullOrEmpty(buttons))
		{
			for(int i = 0, iLength = buttons.Length; i < iLength; i++)
			{
				buttons[i].OnSelectEvent += onButtonSelected;
			}
		}
	}

	public void onMenuShown()
	{
		if (eventSystem != null)
		{
			// Set the new selected button
			if (lastSelected != null)
			{
				eventSystem.SetSelectedGameObject(lastSelected.gameObject);
			}
			else if(firstSelected != null)
			{
				eventSystem.SetSelectedGameObject(firstSelected.gameObject);
			}
		}
	}

	public void onButtonSelected(MainMenuButton button)
	{
		lastSelected = button;
	}

	public void SelectButton(MainMenuButton button)
	{
		if(button != null && eventSystem != null)
		{
			lastSelected = button;
			eventSystem.SetSelectedGameObject(button.gameObject);
		}
	}
}
