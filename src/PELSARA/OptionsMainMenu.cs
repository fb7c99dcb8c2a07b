/*
 * Runs the options screen, where volume, language, display, AI and play-by-email settings are
 * edited, then kept or rolled back. show(true) loads every control from the SoundManager,
 * SharedData and GM.userProfile, and records the current volumes, default AI level and locale in
 * the p-prefixed fields. Volume sliders change the SoundManager at once, so the player hears each
 * change while dragging. onCancel pushes the recorded values back, while onValidate copies every
 * control into GM.userProfile and saves it. The recorded values are only meaningful once
 * show(true) has run before onCancel.
 */
using PELSARAEngine;
using UnityEngine;
using UnityEngine.UI;
namespace PELSARA
{
	public class OptionsMainMenu : PELVABEXMenu
	{
		public GameObject PBEM;

		public GameLanguage optionLanguage;

		public HoverableSlider optionMusic;

		public HoverableSlider optionSound;

		public HoverableSlider optionAmbientSnd;

		public RawImage languageFlag;

		public AudioClip ambientSndClip;

		public AudioClip sfxSndClip;

		public Toggle cardMessageToggle;

		public GameResolution gameResolution;

		public FullscreenToggle fullscreenToggle;

		public Toggle vSyncToggle;

		public Toggle tutorialCardsToggle;

		public Toggle tutorialScenariosToggle;

		public Toggle allowAIAutoPassToggle;

		public Toggle deletePBEMZipSaves;

		public Toggle useMailClient;

		public Toggle fogOfWar;

		public Toggle displaySummaryLocal;

		public Toggle reduceMapQuality;

		public Toggle autoCloseBattleWindow;

		public Toggle useNatoIcons;

		public InputField aiAutoPassDelayInput;

		public InputField userNameInput;

		public InputField userEmailInput;

		public Text pbemSavesPathText;

		public GameDifficulty aiLevel;

		public SystemLanguage[] languages;

		public Texture2D[] languageFlags;

		/// <summary>
		/// Volumes recorded by show(true) and restored by onCancel, because the sliders change the
		/// live volume as they move.
		/// </summary>
		protected float pMusicVolume;

		protected float pFXVolume;

		protected float pAmbientVolume;

		protected DifficultyLevelType pDifficultyLevel;

		protected bool initializing;

		/// <summary>
		/// Stays English until show(true) records the real locale, so onCancel before any show
		/// would switch the locale to English.
		/// </summary>
		protected SystemLanguage pLocale = SystemLanguage.English;

		/// <summary>
		/// Links the language control and slider callbacks, and sets the slider positions from the
		/// current volumes before the screen is first shown.
		/// </summary>
		protected void Start()
		{
			initializing = true;
			if (PBEM != null)
			{
				PBEM.SetActive(SharedData.pbemMode);
			}
			if (optionLanguage != null)
			{
				optionLanguage.onValueChanged = onLanguageChanged;
			}
			if (optionMusic != null)
			{
				optionMusic.value = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_MUSIC);
			}
			if (optionSound != null)
			{
				optionSound.value = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_FX);
				optionSound.onPointerDownCallback = onSFXSliderPointerDown;
				optionSound.onPointerUpCallback = onSFXSliderPointerUp;
			}
			if (optionAmbientSnd != null)
			{
				optionAmbientSnd.value = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_AMBIENT);
				optionAmbientSnd.onPointerDownCallback = onAmbientSndSliderPointerDown;
				optionAmbientSnd.onPointerUpCallback = onAmbientSndSliderPointerUp;
			}
			// Sets the flag image once at start, since onLanguageChanged otherwise runs only when
			// the language control reports a change.
			onLanguageChanged();
			initializing = false;
		}

		/// <summary>
		/// Applies the slider value straight to the SoundManager with no save to the profile, so a
		/// later onCancel can undo it.
		/// </summary>
		public void onChangeMusicVolume(Slider slider)
		{
			if (slider == null)
			{
				Debugger.LogWarning("onChangeMusicVolume : Slider == NULL");
			}
			else
			{
				MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(slider.value, AudioType.SOUND_MUSIC);
			}
		}

		public void onChangeSFXVolume(Slider slider)
		{
			if (slider == null)
			{
				Debugger.LogWarning("onChangeSFXVolume : Slider == NULL");
			}
			else
			{
				MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(slider.value, AudioType.SOUND_FX);
			}
		}

		public void onChangeAmbientSndVolume(Slider slider)
		{
			if (slider == null)
			{
				Debugger.LogWarning("onChangeAmbientSndVolume : Slider == NULL");
			}
			else
			{
				MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(slider.value, AudioType.SOUND_AMBIENT);
			}
		}

		/// <summary>
		/// Plays a preview of the ambient channel while the slider is held, so the player can judge
		/// the level.
		/// </summary>
		public void onAmbientSndSliderPointerDown()
		{
			if (ambientSndClip != null)
			{
				// Set before play, so the flag is already in place when the clip starts.
				MonoSingleton<SoundManager>.Instance.loopAmbientSnd = true;
				MonoSingleton<SoundManager>.Instance.play(ambientSndClip, AudioType.SOUND_AMBIENT);
			}
		}

		/// <summary>
		/// Ends the preview started on pointer down, whether or not a clip was played.
		/// </summary>
		public void onAmbientSndSliderPointerUp()
		{
			MonoSingleton<SoundManager>.Instance.stop(AudioType.SOUND_AMBIENT);
		}

		public void onSFXSliderPointerDown()
		{
			if (sfxSndClip != null)
			{
				MonoSingleton<SoundManager>.Instance.play(sfxSndClip, AudioType.SOUND_FX);
			}
		}

		/// <summary>
		/// Clears loopFX before stopping, so the preview effect is not restarted after the pointer
		/// is released.
		/// </summary>
		public void onSFXSliderPointerUp()
		{
			MonoSingleton<SoundManager>.Instance.loopFX = false;
			MonoSingleton<SoundManager>.Instance.stop(AudioType.SOUND_FX);
		}

		/// <summary>
		/// Passes the label's current text as the starting path, and does nothing if GlobalManager
		/// has no file browser.
		/// </summary>
		public void onChangePBEMSavesPath()
		{
			if (MonoSingleton<GlobalManager>.Instance.fileBrowserManager != null)
			{
				MonoSingleton<GlobalManager>.Instance.fileBrowserManager.choosePBEMSavesPath(pbemSavesPathText.text, onPBEMSavesPathSelected);
			}
		}

		/// <summary>
		/// Changes only the label, and only when the chosen directory exists. GM.userProfile gets
		/// the path later in onValidate, so cancelling drops the choice.
		/// </summary>
		public void onPBEMSavesPathSelected(string newPath)
		{
			Debugger.Log("onPBEMSavesPathSelected " + newPath);
			if (SystemUtil.dirExists(newPath) && pbemSavesPathText != null)
			{
				pbemSavesPathText.text = newPath;
			}
		}

		/// <summary>
		/// Refreshes every control from live state on each opening, so edits that were cancelled
		/// earlier do not linger in the controls.
		/// </summary>
		public override void show(bool state = true)
		{
			if (state)
			{
				if (optionMusic != null)
				{
					optionMusic.value = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_MUSIC);
				}
				if (optionSound != null)
				{
					optionSound.value = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_FX);
				}
				if (optionAmbientSnd != null)
				{
					optionAmbientSnd.value = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_AMBIENT);
				}
				if (optionLanguage != null)
				{
					optionLanguage.update();
				}
				// These snapshots are the values onCancel restores.
				pMusicVolume = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_MUSIC);
				pFXVolume = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_FX);
				pAmbientVolume = MonoSingleton<SoundManager>.Instance.volume(AudioType.SOUND_AMBIENT);
				pDifficultyLevel = SharedData.defaultAILevel;
				pLocale = MonoSingleton<LocalizeManager>.Instance.currentLocale;
				if (tutorialCardsToggle != null)
				{
					tutorialCardsToggle.isOn = GM.userProfile.showTutorialCards;
				}
				if (fogOfWar != null)
				{
					fogOfWar.isOn = GM.userProfile.enableFogOfWar;
				}
				if (reduceMapQuality != null)
				{
					reduceMapQuality.isOn = GM.userProfile.reduceMapQuality;
				}
				if (displaySummaryLocal != null)
				{
					displaySummaryLocal.isOn = GM.userProfile.alwaysDisplaySummary;
				}
				if (cardMessageToggle != null)
				{
					cardMessageToggle.isOn = GM.userProfile.showCardMessages;
				}
				if (fullscreenToggle != null)
				{
					fullscreenToggle.isOn = Screen.fullScreen;
					fullscreenToggle.OnShow();
				}
				if (vSyncToggle != null)
				{
					vSyncToggle.isOn = GM.userProfile.enableVSync;
				}
				if (deletePBEMZipSaves != null)
				{
					deletePBEMZipSaves.isOn = GM.userProfile.deletePBEMZipSavesAfterImport;
				}
				if (useMailClient != null)
				{
					useMailClient.isOn = GM.userProfile.sendPBEMSavesWithUserClient;
				}
				if (tutorialScenariosToggle != null)
				{
					tutorialScenariosToggle.isOn = GM.userProfile.showTutorialsOnTop;
				}
				if (allowAIAutoPassToggle != null)
				{
					allowAIAutoPassToggle.isOn = GM.userProfile.aiAutoPass;
				}
				if (autoCloseBattleWindow != null)
				{
					autoCloseBattleWindow.isOn = GM.userProfile.autoCloseBattleWindow;
				}
				if (aiAutoPassDelayInput != null)
				{
					aiAutoPassDelayInput.text = GM.userProfile.aiAutoPassDelay.ToString();
				}
				if (useNatoIcons != null)
				{
					useNatoIcons.isOn = GM.userProfile.useNatoIcons;
				}
				if (aiLevel != null)
				{
					aiLevel.onShow();
				}
				if (gameResolution != null)
				{
					gameResolution.OnShow();
				}
				if (pbemSavesPathText != null)
				{
					// Shows a localized placeholder in place of an invalid path. onValidate
					// compares the label against this same string to store an empty path.
					if (!GM.userProfile.HasValidPBEMSavePath)
					{
						pbemSavesPathText.text = L.str("OptionsMenu_NoValidPath");
					}
					else
					{
						pbemSavesPathText.text = GM.userProfile.pathToPBEMSavesDir;
					}
				}
				if (userNameInput != null)
				{
					if (TextUtil.isNullOrEmpty(GM.userProfile.userName))
					{
						userNameInput.text = string.Empty;
					}
					else
					{
						userNameInput.text = GM.userProfile.userName;
					}
				}
				if (userEmailInput != null)
				{
					if (TextUtil.isNullOrEmpty(GM.userProfile.userEmail))
					{
						userEmailInput.text = string.Empty;
					}
					else
					{
						userEmailInput.text = GM.userProfile.userEmail;
					}
				}
				// A short fade and looping effects while the menu is open. Closing returns to a 1
				// second fade with looping off.
				MonoSingleton<SoundManager>.Instance.fadeOutDuration = 0.1f;
				MonoSingleton<SoundManager>.Instance.loopFX = true;
			}
			else
			{
				MonoSingleton<SoundManager>.Instance.fadeOutDuration = 1f;
				MonoSingleton<SoundManager>.Instance.loopFX = false;
			}
			base.show(state);
		}

		public void showPBEMManual()
		{
			MonoSingleton<GlobalManager>.Instance.showPBEMManual();
		}

		/// <summary>
		/// Restores the recorded volumes, AI level and locale first, then lets each sub-control
		/// undo its own pending change before the base class closes the menu.
		/// </summary>
		public override void onCancel()
		{
			MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(pFXVolume, AudioType.SOUND_FX);
			MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(pMusicVolume, AudioType.SOUND_MUSIC);
			MonoSingleton<SoundManager>.Instance.onVolumeSliderChanged(pAmbientVolume, AudioType.SOUND_AMBIENT);
			SharedData.defaultAILevel = pDifficultyLevel;
			MonoSingleton<LocalizeManager>.Instance.setLocale(pLocale);
			if (optionLanguage != null)
			{
				optionLanguage.cancel();
			}
			if (aiLevel != null)
			{
				aiLevel.onCancel();
			}
			if (fullscreenToggle != null)
			{
				fullscreenToggle.OnCancel();
			}
			if (gameResolution != null)
			{
				gameResolution.OnCancel();
			}
			base.onCancel();
		}

		/// <summary>
		/// Commits only the controls that are assigned; profile fields without a control keep their
		/// old values. Everything is then saved once, before the base class closes the menu.
		/// </summary>
		public override void onValidate()
		{
			if (optionLanguage != null)
			{
				optionLanguage.apply();
			}
			if (tutorialCardsToggle != null)
			{
				GM.userProfile.showTutorialCards = tutorialCardsToggle.isOn;
			}
			if (fogOfWar != null)
			{
				GM.userProfile.enableFogOfWar = fogOfWar.isOn;
			}
			if (reduceMapQuality != null)
			{
				GM.userProfile.reduceMapQuality = reduceMapQuality.isOn;
			}
			if (displaySummaryLocal != null)
			{
				GM.userProfile.alwaysDisplaySummary = displaySummaryLocal.isOn;
			}
			if (autoCloseBattleWindow != null)
			{
				GM.userProfile.autoCloseBattleWindow = autoCloseBattleWindow.isOn;
			}
			if (useNatoIcons != null)
			{
				GM.userProfile.useNatoIcons = useNatoIcons.isOn;
			}
			if (cardMessageToggle != null)
			{
				GM.userProfile.showCardMessages = cardMessageToggle.isOn;
			}
			if (vSyncToggle != null)
			{
				// V-sync goes through GlobalManager.setVSyncCount, with no direct write to the
				// profile here.
				MonoSingleton<GlobalManager>.Instance.setVSyncCount(vSyncToggle.isOn);
			}
			if (deletePBEMZipSaves != null)
			{
				GM.userProfile.deletePBEMZipSavesAfterImport = deletePBEMZipSaves.isOn;
			}
			if (useMailClient != null)
			{
				GM.userProfile.sendPBEMSavesWithUserClient = useMailClient.isOn;
			}
			if (tutorialScenariosToggle != null)
			{
				GM.userProfile.showTutorialsOnTop = tutorialScenariosToggle.isOn;
			}
			if (allowAIAutoPassToggle != null)
			{
				GM.userProfile.aiAutoPass = allowAIAutoPassToggle.isOn;
			}
			// The delay is parsed as an unsigned integer. For example, "5" stores 5, while "-1",
			// "abc" or an empty field fail TryParse and keep the previous delay.
			if (aiAutoPassDelayInput != null && uint.TryParse(aiAutoPassDelayInput.text, out var result))
			{
				GM.userProfile.aiAutoPassDelay = result;
			}
			if (aiLevel != null)
			{
				aiLevel.onValidate();
			}
			if (pbemSavesPathText != null)
			{
				// The placeholder text from show means no path was chosen, so an empty string is
				// stored in its place.
				if (pbemSavesPathText.text != L.str("OptionsMenu_NoValidPath"))
				{
					GM.userProfile.pathToPBEMSavesDir = pbemSavesPathText.text;
				}
				else
				{
					GM.userProfile.pathToPBEMSavesDir = string.Empty;
				}
			}
			if (userNameInput != null)
			{
				GM.userProfile.userName = userNameInput.text;
			}
			if (userEmailInput != null)
			{
				GM.userProfile.userEmail = userEmailInput.text;
			}
			GM.saveUserProfile();
			base.onValidate();
		}

		/// <summary>
		/// Finds the current locale in languages and uses the same index in languageFlags, so the
		/// two arrays must line up. For example, languages {English, French} with locale French
		/// gives languageFlags[1]. With no match, the flag is left as it was.
		/// </summary>
		protected void onLanguageChanged()
		{
			if (languageFlag != null && ListUtil.isNotEmpty(languages))
			{
				int num = languages.Length;
				for (int i = 0; i < num; i++)
				{
					if (languages[i] == L.currentLocale)
					{
						languageFlag.texture = languageFlags[i];
						break;
					}
				}
			}
		}

		public void showCredits()
		{
			MonoSingleton<GlobalManager>.Instance.showCredits();
		}

		public void showContact()
		{
			Application.OpenURL("https://www.publisher.example/contact/");
		}

		public void showPrivacyPolicy()
		{
			MonoSingleton<GlobalManager>.Instance.showPrivacyPolicy();
		}
	}
}
