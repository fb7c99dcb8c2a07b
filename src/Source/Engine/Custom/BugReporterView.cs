using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bug report form (opened with F10): the player describes the problem; the report, with the game's context, is logged and saved in the logs folder.
/// </summary>
public class BugReporterView : MonoBehaviour
{
	[SerializeField] protected GameObject window;
	[SerializeField] protected InputField descriptionInput;
	[SerializeField] protected Button sendButton;
	[SerializeField] protected Button cancelButton;

	protected bool pListening;

	public bool isOpen { get { return root.activeSelf; } }

	/// <summary>Path of the last report saved.</summary>
	public string lastReportPath { get; protected set; }

	protected GameObject root
	{
		get { return window != null ? window : gameObject; }
	}

	public void Open()
	{
		if (!pListening)
		{
			if (sendButton != null)
			{
				sendButton.onClick.AddListener(Send);
			}
			if (cancelButton != null)
			{
				cancelButton.onClick.AddListener(Close);
			}
			pListening = true;
		}
		if (descriptionInput != null)
		{
			descriptionInput.text = string.Empty;
		}
		root.SetActive(true);
	}

	public void Close()
	{
		root.SetActive(false);
	}

	/// <summary>Saves the report (description + context) to a new file of the logs folder, logs it and closes the form.</summary>
	public void Send()
	{
		string description = descriptionInput != null ? descriptionInput.text : string.Empty;
		if (string.IsNullOrEmpty(description))
		{
			Debug.LogWarning("Bug report not sent: no description");
			return;
		}

		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("Date: {0:u}\n", DateTime.UtcNow);
		sb.AppendFormat("Version: {0}\n", Application.version);
		sb.AppendFormat("Platform: {0}\n", Application.platform);
		ScenarioModel scenario = GM.currentScenario;
		if (scenario != null)
		{
			sb.AppendFormat("Scenario: {0}\n", scenario.name);
			sb.AppendFormat("Phase: {0}\n", GM.currentPhase != null ? GM.currentPhase.name : "-");
		}
		sb.Append("\n").Append(description).Append("\n");
		string report = sb.ToString();

		Debug.Log("Bug report:\n" + report);
		try
		{
			string dir = PathGameData.PathToLogDir;
			Directory.CreateDirectory(dir);
			lastReportPath = SystemUtil.combinePath(dir, string.Format("BugReport_{0:yyyyMMdd_HHmmss}.txt", DateTime.Now));
			File.WriteAllText(lastReportPath, report);
		}
		catch (Exception e)
		{
			Debug.LogError("Bug report could not be saved: " + e.Message);
		}
		Close();
	}
}
