// The Main scene: the objects it holds at load, as the engine's scene file would give them. The
// serialized-field rule of the engine stand-in fills what is not set here.
using Core;
using Core.Activation;
using Default;
using Extensions;
using TMPro;
using UI.Components;
using UI.Elements;
using UI.Views;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    internal static class MainScene
    {
        public static void Load()
        {
            Build.Root("EventSystem", typeof(EventSystem));
            var camera = Build.Root("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            Build.Root("App", typeof(App));
            Build.Root("Managers", typeof(MessageBus), typeof(ActivationController), typeof(Updater),
                typeof(ScenesManager), typeof(ExtensionCoroutine), typeof(LayerMain));

            var canvas = Build.Canvas("Canvas");
            var views = Build.Child(canvas, "Views");
            var manager = views.AddComponent<ViewManager>();
            manager.camera = camera.GetComponent<Camera>();

            var welcome = Build.View<WelcomeView>(views, "WelcomeView");
            manager.welcomeView = welcome;
            manager.initiallyView = welcome;
            welcome.languageSetupView = LanguageSetup(welcome.gameObject);
            WelcomeViews.Build(welcome.gameObject, welcome);

            MenuViews.Load(canvas, views, manager);
            manager.labView = LabViews.Shell(views);
            manager.transitionScreen = Build.View<TransitionView>(views, "TransitionView", true);

            Dialog(canvas);
        }

        private static LanguageSetupView LanguageSetup(GameObject parent)
        {
            var view = Build.View<LanguageSetupView>(parent, "LanguageSetupView");
            Build.Label(view.gameObject, "Title", Ids.ChooseLanguage);
            Build.Child<LocaleDropdown>(view.gameObject, "Language");
            Build.Set(view, "continueButton", Build.Button(view.gameObject, "Continue", Ids.Continue));
            return view;
        }

        // The dialog's panel carries the canvas group that Show and Hide fade; the boxes lie in it.
        // It is active and transparent at load, so that ModalDialogBox.Awake finds its texts.
        private static void Dialog(GameObject canvas)
        {
            var box = Build.Child(canvas, "ModalDialogBox").AddComponent<ModalDialogBox>();
            var panel = Build.Child(box.gameObject, "Panel", typeof(CanvasGroup), typeof(Image));
            panel.GetComponent<CanvasGroup>().alpha = 0f;
            Build.Set(box, "canvasGroup", panel.GetComponent<CanvasGroup>());
            Build.Set(box, "backgroundImage", panel.GetComponent<Image>());
            foreach (var name in new[] { "titleBox", "descriptionBox", "progressDescriptionBox" })
                Build.Set(box, name, Build.Text(Build.Child(panel, name), "Text").transform.parent.gameObject);
            Build.Set(box, "dynamicGraphicsBox", Build.Child(panel, "dynamicGraphicsBox"));
            Build.Set(box, "staticGraphicsBox", Build.Child<Image>(Build.Child(panel, "staticGraphicsBox"), "Icon").transform.parent.gameObject);
            foreach (var name in new[] { "button1", "button2", "button3" })
            {
                var button = Build.Child<Button>(panel, name);
                Build.Text(button.gameObject, "Text");
                Build.Set(box, name, button);
            }
        }
    }
}
