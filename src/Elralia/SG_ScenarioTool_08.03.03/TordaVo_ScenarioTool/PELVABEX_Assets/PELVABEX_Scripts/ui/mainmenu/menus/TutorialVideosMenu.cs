/*
 * Tutorial video panel: it reads the video list file, builds one VideoTutorialEntry per video
 * under listRoot and plays the entry that is clicked. Start calls Init, which clears listRoot,
 * loads the list and builds either the entries or a single "no content" row. OnInitialized then
 * reports true or false. Locale changes rewrite entry texts in place. Hiding stops playback,
 * clears the selection and saves the user profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using PELSARAEngine;

public delegate void VideoTutorialEntryCallback(VideoTutorialEntry entry);

public class TutorialVideosMenu : PELVABEXMenu{
	public Transform listRoot;
	private List<TutorialVideo> videos;
	public VideoPlayer player;
	public ToggleGroup toggleGroup;
	/// <summary>
	/// OnLocaleChanged pairs this with videos by index and does nothing when the counts differ, as
	/// happens when a null video was skipped.
	/// </summary>
	private readonly List<VideoTutorialEntry> entries = new List<VideoTutorialEntry>();
	private VideoTutorialEntry selectedVideo;
	public event CommonDelegates.BoolDelegate OnInitialized;

	// MonoBehaviour Functions

	protected override void Awake ()	{
		base.Awake ();
		// Unsubscribed in OnDestroy; the null check there covers the manager already being gone.
		MonoSingleton<LocalizeManager>.Instance.OnLocaleChangedEvent += OnLocaleChanged;
	}
	protected void OnDestroy() {
		if (MonoSingleton<LocalizeManager>.Instance != null) {
			MonoSingleton<LocalizeManager>.Instance.OnLocaleChangedEvent -= OnLocaleChanged;
		}

		// Drops all subscribers so they are not kept by this object after destruction.
		OnInitialized = null;
	}
	private void Start () {
		Init();
	}
		
	// Other Functions
	private void Init() {
		videos = LoadVideos();
		if (listRoot != null) {
			// Destroy is deferred to the end of the frame, so the old children still exist while
			// the new rows are added.
			foreach(Transform child in listRoot) {
				Destroy (child.gameObject);
			}
		}
		if (ListUtil.isNullOrEmpty(videos)) {
			OnNoVideosAvailable ();
		} else {
			OnVideosAvailable ();
		}
	}

	/// <summary>
	/// Returns an empty list, never null, when the file is missing, fails to parse or has no
	/// "items" list; each item is filled through TutorialVideo.fromDictionary.
	/// </summary>
	private List<TutorialVideo> LoadVideos() {
		List<TutorialVideo> entries = new List<TutorialVideo>();
		if (SystemUtil.fileExists(PathGameData.PathToTutoVideosList)) {
			var dict = ParserUtil.Load(PathGameData.PathToTutoVideosList);
			if (dict != null) {
				if (dict.ContainsKey("items")) {
					var itemsEntries = dict["items"] as List<object>;
					if (itemsEntries != null) {
						foreach(object entry in itemsEntries) {
							var videoEntry = entry as Dictionary<string, object>;

							var video = new TutorialVideo();
							video.fromDictionary(videoEntry);
							entries.Add(video);
						}
					}
				}
			}
		}

		return entries;
	}
	private void OnVideosAvailable() {
		if (listRoot == null) { return; }

		if (ListUtil.isNullOrEmpty(videos)) {
			OnNoVideosAvailable();
			return;
		}

		int i, m = videos.Count;
		TutorialVideo video;
		VideoTutorialEntry entry;

		for (i = 0; i < m; i++) {
			video = videos[i];

			if (video == null) continue;

			entry = AM.loadPrefab<VideoTutorialEntry>(PathGameData.PrefabsVideoTutorialEntry, false);
			// A failed prefab load ends the loop early and OnInitialized is never raised.
			if (entry == null) return;

			entry.init(video.Path, video.localizedName, video.localizedDescription, toggleGroup, PlayVideo);
			entry.transform.SetParent(listRoot, false);
			entries.Add(entry);
		}

		if (OnInitialized != null) {
			OnInitialized(true);
		}
	}
	private void OnLocaleChanged() {
		if (ListUtil.isNullOrEmpty(videos)) { return; }
		if (ListUtil.isNullOrEmpty(entries) || entries.Count != videos.Count) { return; }

		int i, m = videos.Count;
		TutorialVideo video;

		for (i = 0; i < m; i++) {
			video = videos[i];
			entries[i].updateTexts(video.localizedName, video.localizedDescription);
		}
	}

	/// <summary>
	/// Builds one disabled message row and reports false through OnInitialized.
	/// </summary>
	private void OnNoVideosAvailable() {
		var entry  = AM.loadPrefab<VideoTutorialEntry>(PathGameData.PrefabsVideoTutorialEntry, false);
		if (entry == null || listRoot == null) return;

		entry.initNoContent();
		entry.transform.SetParent(listRoot, false);

		if (OnInitialized != null) {
			OnInitialized(false);
		}
	}
	private void PlayVideo(VideoTutorialEntry entry) {
		// Clicking the entry already playing does not restart it; show(false) clears
		// selectedVideo, so the same entry plays again after the menu reopens.
		if (entry != null && entry != selectedVideo) {
			selectedVideo = entry;
			player.Play(entry.path);
		}
	}
	public override void show(bool state = true) {
		base.show(state);

		if (state) {
			player.OnBecameVisible();
		} else {
			// Stopping playback and clearing the selection means no video keeps running and no
			// toggle stays on while the menu is hidden.
			player.Stop();

			selectedVideo = null;
			toggleGroup.SetAllTogglesOff(true);
		}
	}

	public override void hide ()	{
		// The profile is saved before the base fade-out starts.
		GM.saveUserProfile();
		base.hide ();
	}
}
