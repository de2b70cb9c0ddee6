/*
 * Moves the app between the main menu and the lab by loading and unloading additive scenes under a
 * loading dialog, with IsLoaded false for the whole transition. Loading opens the lab scene, then
 * the room scene that matches the graphics quality, calls each scene's start script in that order,
 * and keeps the experiment so a reload can repeat it. Going back raises the main-menu event first
 * and then unloads room and lab; logging out also deletes the saved token.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Data;
using Pixeye.Actors;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace Default
{
    public class ScenesManager : Singleton<ScenesManager>
    {
        public string RoomScene => _roomScene;
        public bool IsLoaded { get; private set; }
        [HideInInspector] public string _labScene = "_Lab";
        [HideInInspector] public string _mainScene = "Main";
        [HideInInspector] public string _roomScene_Low = "_Room_Low";
        [HideInInspector] public string _roomScene_High = "_Room_High";
        private string _roomScene = "_Room_High";
        private Experiment _bufferExperiment;

        [SerializeField] private GameObject ui;

        public IEnumerator CorLoadLabScene(Experiment experiment)
        {
            IsLoaded = false;
            Singleton<ModalDialogBox>.Instance.Show("", "", ModalDialogBoxIcon.Loading, ModalDialogBoxButtons.None, null, null, true, false);

            if (AppData.GraphicsQuality.IntValue >= 0)
            {
                // Example: IntValue 0 picks "_Room_Low" and 2 picks "_Room_High", while a negative
                // value keeps the last choice; because the name changes only here, unloads always
                // target the room that was loaded.
                _roomScene = AppData.GraphicsQuality.IntValue < 1 ? _roomScene_Low : _roomScene_High;
            }

            yield return StartCoroutine(LoadAdditiveScene(_labScene));
            // get lab scene start
            var labSceneStart = GetStartScript<LabSceneStart>(_labScene, "LabSceneApp");
            labSceneStart.Constructor(experiment);

            yield return StartCoroutine(LoadAdditiveScene(_roomScene));
            // get room scene start
            var roomSceneStart = GetStartScript<RoomSceneStart>(_roomScene, "RoomSceneApp");
            roomSceneStart.Constructor(experiment.Id);

            
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(_labScene));
            _bufferExperiment = experiment;
            Singleton<ModalDialogBox>.Instance.ManualHide();
            IsLoaded = true;
        }

        public IEnumerator CorReLoadLabScene()
        {
            Singleton<ModalDialogBox>.Instance.Show("", "", ModalDialogBoxIcon.Loading, ModalDialogBoxButtons.None, null, null, true, false);
            IsLoaded = false;
            yield return StartCoroutine(UnloadScene(_roomScene));
            yield return StartCoroutine(UnloadScene(_labScene));
            // A reload reruns the full load with the kept experiment, so it needs an earlier
            // CorLoadLabScene.
            yield return StartCoroutine(CorLoadLabScene(_bufferExperiment));
        }

        public IEnumerator CorBackToMainScene()
        {
            IsLoaded = false;
            Singleton<ModalDialogBox>.Instance.Show("", "", ModalDialogBoxIcon.Loading, ModalDialogBoxButtons.None, null, null, true, false);

            // fire event to MainView
            Singleton<global::Core.MessageBus>.Instance.onMainMenuViewShow?.Invoke();

            yield return StartCoroutine(UnloadScene(_roomScene));
            yield return StartCoroutine(UnloadScene(_labScene));
            Singleton<ModalDialogBox>.Instance.ManualHide();
            IsLoaded = true;
        }

        /// <summary>
        /// Hands the scene to SceneSub and waits frame by frame until LayerKernel has no load jobs
        /// left.
        /// </summary>
        private IEnumerator LoadAdditiveScene(string scene)
        {
            SceneSub.Add(scene);
            while (LayerKernel.LoadJobs.Count > 0)
            {
                yield return null;
            }
        }

        private IEnumerator UnloadScene(string scene)
        {
            SceneSub.Remove(scene);
            while (LayerKernel.LoadJobs.Count > 0)
            {
                yield return null;
            }
        }

        /// <summary>
        /// First throws if the scene has no root object with that name, and GetComponent returns
        /// null when the object lacks the component.
        /// </summary>
        private T GetStartScript<T>(string sceneName, string nameSceneApp)
        {
            return SceneManager.GetSceneByName(sceneName).GetRootGameObjects()
                .Where(n => n.name == nameSceneApp)
                .First()
                .GetComponent<T>();
        }

        public void LogOut()
        {
            StartCoroutine(CorLogOut());
        }

        public IEnumerator CorLogOut()
        {
            // The token key is deleted before the main scene is restored, and the final ChangeTo
            // switches to "Main" only after the lab and room are gone.
            PlayerPrefs.DeleteKey("TOKEN");
            yield return  new WaitForEndOfFrame();
            yield return StartCoroutine(CorBackToMainScene());
            SceneMain.ChangeTo("Main");
        }

    }
}
