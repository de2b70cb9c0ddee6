/*
 * Connects the settings, minimize and exit buttons. Init first clears existing listeners, so
 * repeated calls don't stack the handlers added here. It then wires the buttons to open the
 * settings view, to show the focused window through user32 calls, and to run the caller's exit
 * action.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Elements
{
    public class SystemButtons : Singleton<SystemButtons>
    {
        [SerializeField] private Button settingsButton;
        [SerializeField] private Button minimizeButton;
        [SerializeField] private Button exitButton;

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);
        
        [DllImport("user32.dll")]
        private static extern IntPtr GetActiveWindow();     
        
        public void Init(Action exitAction)
        {
            settingsButton.onClick.RemoveAllListeners();
            minimizeButton.onClick.RemoveAllListeners();
            exitButton.onClick.RemoveAllListeners();
            
            settingsButton.onClick.AddListener(ViewManager.Instance.settingsView.Show);
            minimizeButton.onClick.AddListener(OnMinimizeButtonClick);
            // exitAction may be null; in that case the exit button does nothing.
            exitButton.onClick.AddListener(() =>
            {
                exitAction?.Invoke();
            });
        }
        
        private static void OnMinimizeButtonClick()
        {
            // Passes show command 2 for the window that currently has focus. The user32 imports
            // tie this to Windows.
            ShowWindow(GetActiveWindow(), 2);
        }
    }
}
