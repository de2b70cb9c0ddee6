using System;
using Core;
using Data;
using Default.Core;
using Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    /// <summary>
    /// Form opened by the results' Next button: name, surname and class. Submit writes the PDF
    /// report and opens it, then mails it when a receiver is set (settings.email.receiver).
    /// </summary>
    public class SubmitResultPanel : View
    {
        [SerializeField] private TMP_InputField _inputName;
        [SerializeField] private TMP_InputField _inputSurname;
        [SerializeField] private TMP_InputField _inputClass;
        [SerializeField] private Button _btnSubmit;
        [SerializeField] private Button _btnClose;

        private void Awake()
        {
            _btnSubmit.onClick.AddListener(Submit);
            _btnClose.onClick.AddListener(Hide);
        }

        private async void Submit()
        {
            string name = _inputName.text.Trim();
            string surname = _inputSurname.text.Trim();
            string className = _inputClass.text.Trim();

            var pdfCreator = new PDFCreator();
            string path = pdfCreator.CreatePdf(name, surname, className);
            pdfCreator.OpenPdf();
            Hide();

            string receiver = AppData.ReceiverEmail.Value;
            if (string.IsNullOrEmpty(receiver))
            {
                return;
            }

            // Subject: who sent it; body: the experiment and the score, e.g. "... 85 / 100".
            string title = name + " " + surname + " " + className;
            string message = ExperimentTitle() + "\n" + ResultData.percentage;
            try
            {
                await EmailSender.SendMessage(title, message, receiver, path);
            }
            catch (FormatException e)
            {
                Debug.LogWarning("Report not mailed: " + e.Message + " (" + receiver + ")");
            }
        }

        private static string ExperimentTitle()
        {
            ExperimentManagerCore.Experiment.Name[0].TryGetValue(LocalizationSettings.SelectedLocale.Identifier.Code, out string title);
            return title;
        }
    }
}
