/*
 * Builds the settings panel. Init reads saved config values and the current QualitySettings into
 * the toggles and dropdowns, then wires each control to a static setter. Each setter writes the
 * choice as a string into an AppData variable, saves the changed variables to the user config
 * file, and applies the setting. Reflection and post-processing changes are also announced through
 * static events so other code can react. Init is registered as a localization listener, so a
 * language change rebuilds the translated dropdown labels, and OnDestroy removes that
 * registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Default;
using Extensions;
using Settings;
using TMPro;
using Unity.Sample.Core;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
	public class SettingsView : View
	{
		[SerializeField] private Button closeButton;
		[SerializeField] private Toggle vSyncToggle;
		[SerializeField] private Toggle postProcessToggle;
		[SerializeField] private Toggle reflectionsToggle;
		[SerializeField] private TMP_Dropdown graphicsQualityDropdown;
		[SerializeField] private TMP_Dropdown textureQualityDropdown;
		[SerializeField] private ResolutionSettings resolutionSettings;
		[SerializeField] private AccountView accountView;
		/// <summary>
		/// Maps each quality level name to a localization string code. Every name in
		/// QualitySettings.names must be a key here, or the lookup in Init throws.
		/// </summary>
		private Dictionary<string, int> _qualityLevelsLocalizationCodes;
		
		public static event Action OnReflectionSettingsChange;
		public void ActivateLogOutButton()
		{
			accountView.SetActive(true);
		}
		
		public void Init()
		{
			// Init runs again on each language change: what it registers is taken off first, so it
			// is not added twice.
			Localization.LocalizationSettings.UnregisterListener(Init);
			Localization.LocalizationSettings.RegisterListener(Init);
			_qualityLevelsLocalizationCodes = new Dictionary<string, int>
			{
				{ "Low", 3747 },
				{ "Medium", 3748 },
				{ "High", 3749 },
				{ "Ultra", 3750 }
			};
			resolutionSettings.Init();
			accountView.Init();
			
			// A negative stored value leaves Unity's current texture limit in place.
			if (AppData.TextureQuality.IntValue >= 0)
			{
				QualitySettings.masterTextureLimit = AppData.TextureQuality.IntValue;
			}
			reflectionsToggle.isOn = AppData.Reflections.BoolValue;
			
			QualitySettings.vSyncCount = AppData.VSync.IntValue;

			graphicsQualityDropdown.options = QualitySettings.names.Select(qualityLevelName =>
	                new TMP_Dropdown.OptionData(Localization.LocalizationSettings.GetLocalizedString(_qualityLevelsLocalizationCodes[qualityLevelName])))
	                .ToList();
			graphicsQualityDropdown.value = QualitySettings.GetQualityLevel();

			graphicsQualityDropdown.onValueChanged.RemoveListener(SetGraphicsQuality);
			graphicsQualityDropdown.onValueChanged.AddListener(SetGraphicsQuality);


			textureQualityDropdown.options = new List<TMP_Dropdown.OptionData>
			{
				new(Localization.LocalizationSettings.GetLocalizedString(_qualityLevelsLocalizationCodes["Low"])),
				new(Localization.LocalizationSettings.GetLocalizedString(_qualityLevelsLocalizationCodes["Medium"])),
				new(Localization.LocalizationSettings.GetLocalizedString(_qualityLevelsLocalizationCodes["High"])),
				new(Localization.LocalizationSettings.GetLocalizedString(_qualityLevelsLocalizationCodes["Ultra"]))
			};
			// The dropdown runs from Low to Ultra, while masterTextureLimit counts mip levels
			// dropped, so the index is inverted: a limit of 0 shows Ultra (3) and a limit of 3
			// shows Low (0).
			textureQualityDropdown.value = 3 - QualitySettings.masterTextureLimit;

			textureQualityDropdown.onValueChanged.RemoveListener(SetTextureQuality);
			textureQualityDropdown.onValueChanged.AddListener(SetTextureQuality);
			
			postProcessToggle.isOn = AppData.PostProcessing.BoolValue;

			postProcessToggle.onValueChanged.RemoveListener(SetPostProcess);
			postProcessToggle.onValueChanged.AddListener(SetPostProcess);
			
			closeButton.onClick.RemoveListener(Hide);
			closeButton.onClick.AddListener(Hide);
			
			
			// Only a vSyncCount of exactly 1 counts as on, which matches the "1" or "0" that
			// SetVSync stores.
			vSyncToggle.isOn = QualitySettings.vSyncCount == 1;
			vSyncToggle.onValueChanged.RemoveListener(SetVSync);
			vSyncToggle.onValueChanged.AddListener(SetVSync);
			reflectionsToggle.isOn = AppData.Reflections.BoolValue;
			reflectionsToggle.onValueChanged.RemoveListener(SetReflections);
			reflectionsToggle.onValueChanged.AddListener(SetReflections);
		}

		private static void SetReflections(bool value)
		{
			AppData.Reflections.Value = value ? "1" : "0";
			ConfigVar.SaveChangedVars(PathData.UserConfigFilename);
			OnReflectionSettingsChange?.Invoke();
		}
		public static event Action OnPPChanged;
		
		private static void SetPostProcess(bool value)
		{
			AppData.PostProcessing.Value = value ? "1" : "0";
			ConfigVar.SaveChangedVars(PathData.UserConfigFilename);
			OnPPChanged?.Invoke();
		}

		private static void SetVSync(bool value)
		{
			AppData.VSync.Value = value ? "1" : "0";
			ConfigVar.SaveChangedVars(PathData.UserConfigFilename);
			QualitySettings.vSyncCount = int.Parse(AppData.VSync.Value);
		}

		private static void SetGraphicsQuality(int value)
		{
			var quality = value;
			int masterTexture = QualitySettings.masterTextureLimit;
			var vSync = QualitySettings.vSyncCount;
			// Switching quality level also applies that level's own texture limit and vSync count.
			// Both are captured before the switch and restored after it, so the user's separate
			// choices survive.
			QualitySettings.SetQualityLevel(quality);
			QualitySettings.masterTextureLimit = masterTexture;
			QualitySettings.vSyncCount = vSync;
			AppData.GraphicsQuality.Value = quality.ToString();
			ConfigVar.SaveChangedVars(PathData.UserConfigFilename);
			if (ScenesManager.Instance == null)
			{
				return;
			}
			// The lab scene reloads only when the loaded room scene no longer fits the quality
			// tier. That means level 0 with the high room, or any higher level with the low room.
			// For example, picking 2 while _roomScene_Low is set reloads, but only if the lab
			// scene is active.
			if ((quality == 0 && ScenesManager.Instance.RoomScene == ScenesManager.Instance._roomScene_High)
			    || (quality > 0 && ScenesManager.Instance.RoomScene == ScenesManager.Instance._roomScene_Low))
			{
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == ScenesManager.Instance._labScene)
				{
					ExtensionCoroutine.Instance.StartExtendedCoroutineNoWait(ScenesManager.Instance.CorReLoadLabScene());
				}
			}
		}
		private static void SetTextureQuality(int value)
		{
			// The index is inverted back: index 1 (Medium) becomes limit 2, and index 3 (Ultra)
			// becomes 0.
			value = 3 - value;
			AppData.TextureQuality.Value = value.ToString();
			ConfigVar.SaveChangedVars(PathData.UserConfigFilename);
			QualitySettings.masterTextureLimit = value;
			RoomSceneStart.SetFont(value);
		}
		private void OnDestroy()
		{
			Localization.LocalizationSettings.UnregisterListener(Init);
		}
	}
}
