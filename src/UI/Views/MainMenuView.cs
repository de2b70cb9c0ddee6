/*
 * Initializes the main menu once: it wires the logo button to the product info view, creates and
 * initializes an ExperimentManagerCore, and builds a MainSceneController from that core and this
 * view. Later Init calls only resubscribe the start button on the existing controller.
 */
using UnityEngine;
using UnityEngine.UI;
using UI.Elements;
using Default;
using Default.Core;

namespace UI.Views {
	public class MainMenuView : View
	{
		[SerializeField] private Button logoButton;
		[SerializeField] private CategoryAndExperimentView categoryAndExperimentView;
		[SerializeField] private ProductInfoView productInfoView;
		
		public CategoryAndExperimentView CategoryAndExperimentView => categoryAndExperimentView;

		private bool _isInit;
		private ExperimentManagerCore _experimentManagerCore;
		private MainSceneController _mainSceneController;

		public void Init()
		{
			// System buttons are initialized on every call, before the first-time check.
			Singleton<SystemButtons>.Instance.Init(App.Instance.OnApplicationQuit);
			
			if (_isInit)
			{
				_mainSceneController.SubscribeStartButton();
				return;
			}

			// The settings view's log-out button is activated only on the first call.
			Singleton<ViewManager>.Instance.settingsView.ActivateLogOutButton();
			
			_isInit = true;
			
			logoButton.onClick.AddListener(productInfoView.Show);
			
			_experimentManagerCore = new ExperimentManagerCore();
			Debug.Log("ExperimentManagerCore created");
			_experimentManagerCore.Init();
			Debug.Log("ExperimentManagerCore inited");
			
			_mainSceneController = new MainSceneController(_experimentManagerCore, this);
			Debug.Log("MainSceneController inited");
		}
	}
}
