/*
 * Form for emailing a save file. Start fills the header with the save's display name and file name
 * and prefills the name and email fields from the user profile. onSend reads the fields, using
 * empty strings for missing ones, writes a changed name or email back to the profile, and then
 * asks GlobalManager to email the save. onCancel pops the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUISendSave : MonoBehaviour
{
	public Text header;
	public InputField userNameField;
	public InputField userEmailField;
	public InputField saveDescriptionField;

	void Start ()
	{
		if (header != null && MonoSingleton<GlobalManager>.Instance.saveToSend != null) header.text = string.Format ("{0} ({1})", MonoSingleton<GlobalManager>.Instance.saveToSendName, MonoSingleton<GlobalManager>.Instance.saveToSend.name);
		if (userNameField != null) userNameField.text = GM.userProfile.userName;
		if (userEmailField != null) userEmailField.text = GM.userProfile.userEmail;
	}

	public void onSend ()
	{
		string userName  = userNameField  != null ? userNameField.text  : string.Empty;
		string userEmail = userEmailField != null ? userEmailField.text : string.Empty;
		string description = saveDescriptionField != null ? saveDescriptionField.text : string.Empty;

		// The profile is saved only when the name or email differs from the stored values.
		if (userNameField.text != GM.userProfile.userName || userEmailField.text != GM.userProfile.userEmail)
		{
			GM.userProfile.userName  = userNameField.text;
			GM.userProfile.userEmail = userEmailField.text;
			GM.saveUserProfile ();
		}

		MonoSingleton<GlobalManager>.Instance.emailSave(userName, userEmail, description);
	}

	public void onCancel ()
	{
		MonoSingleton<GlobalManager>.Instance.sceneLoader.popScene();
	}
}
