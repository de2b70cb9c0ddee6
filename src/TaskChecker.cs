/*
 * Scores a task. AddVariable collects the expected variables, and the two conclusion setters
 * record the expected and submitted conclusion. When the result panel is clicked, SetResults
 * checks each variable against the table, adds a row per check to the panel and to ResultData, and
 * shows a percentage. The variables share 70 points equally and the conclusion is worth 30, or all
 * 100 when no variables were added. ResultData is reset on start, on destroy and before each
 * scoring.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Default;
using Utilities;
using ExpressionCells;
using Data;
using Default.Core;
using Localization;

public class TaskChecker : MonoBehaviour
{
    public TableManager tableManager;

    List<Variable> _variables = new List<Variable>();
    Conclusion _conclusion = new Conclusion();

    public TableResultPanel _tableResultPanel;

    /// <summary>
    /// Static, so it is shared by all instances; it is replaced wholesale from the main data file
    /// on every AddVariable call.
    /// </summary>
    public static List<Measurement> Measurements { get; private set; } = new List<Measurement>();

    void Start()
    {
        _tableResultPanel.OnClick += SetResults;

        ResultData.Init();
    }

    private void OnDestroy()
    {
        _tableResultPanel.OnClick -= SetResults;

        ResultData.Dispose();
    }

    /// <summary>
    /// Reads the measurement list from the JSON file at PathData.MainBase, then builds a Variable
    /// whose name and unit are taken in the selected locale. The unit is null if no measurement
    /// matches the variable's measurementId.
    /// </summary>
    public void AddVariable(TaskVariable variable)
    {
        FileHandler.ReadTextFile(PathData.MainBase, out string jsonBase);
        
        // Expects a root object with a "Measurement" array; parsing throws if the text is not such
        // JSON.
        Measurements = JsonConvert.DeserializeObject<List<Measurement>>(JArray.Parse(JObject.Parse(jsonBase)["Measurement"].ToString()).ToString());

        Variable entry = new Variable()
        {
            view = variable.name[0][Localization.LocalizationSettings.SelectedLocale.Identifier.Code],
            text = variable.dropdownValue,
            variable = variable.variable,
            min = variable.min,
            max = variable.max,
            target = variable.target,
            measurement = Measurements.Where(a => a.id == variable.measurementId).Select(b => b.name[0][Localization.LocalizationSettings.SelectedLocale.Identifier.Code]).FirstOrDefault(),
        };

        _variables.Add(entry);
    }

    public void SetRightConclusion(string right)
    {
        _conclusion.right = right;
    }

    /// <summary>
    /// Points depend only on isRight; actual only decides which branch draws the conclusion row.
    /// </summary>
    public void SetActualConclusion(bool isRight, string actual)
    {
        _conclusion.actual = actual;
        _conclusion.isRight = isRight;
    }

    void SetResults()
    {
        // Clears earlier ResultData so repeated clicks do not stack cases from several runs.
        ResultData.Dispose();
        float score = 0;

        // With three variables, each correct one adds 70/3 ≈ 23.33. Two right variables and a
        // right conclusion sum to 76.67, and the final int cast shows 76.
        float variablesSuccess = 70.0f;
        float conclusionSuccess = 30.0f;

        if (_variables.Count >= 1)
        {
            TMPro.TextMeshProUGUI text = _tableResultPanel.AddTextCategory();
            text.text = Localization.LocalizationSettings.GetLocalizedString(3760);
            Data.ResultData.AddHeader(text.text);

            for (int i = 0; i < _variables.Count; i++)
            {
                ResultUI ui = _tableResultPanel.AddResultUI();

                string str = _variables[i].view;
                string dropdownValue = _variables[i].text;
                string actualText = "", rightText = "";

                // An empty dropdownValue selects the numeric check; otherwise the variable is
                // checked as a dropdown choice.
                if (string.IsNullOrEmpty(dropdownValue))
                {
                    float value = tableManager.GetNumericValue(_variables[i].variable);
                    float target = _variables[i].target;

                    float min = _variables[i].min;
                    float max = _variables[i].max;

                    string unit = _variables[i].measurement;

                    // Experiment 34 ignores the configured bounds and uses the prism's refraction
                    // with a ±10% tolerance.
                    if (ExperimentManagerCore.Experiment.Id == 34)
                    {
                        target = OpticLazer.PrismSettings.refraction;
                        min = target * 0.9f;
                        max = target * 1.1f;
                    }
                    else if (ExperimentManagerCore.Experiment.Id == 18)
                    {
                        // The target comes from DirectTrench.Angle; at 30° it is 9.8·0.5·0.9 =
                        // 4.41, accepted between 3.969 and 4.851.
                        target = 9.8f * Mathf.Sin(DirectTrench.Angle * Mathf.Deg2Rad) * 0.9f;
                        min = target * 0.9f;
                        max = target * 1.1f;

                        // At an angle of 0 both bounds collapse to 0, so the range is moved to
                        // [-2, -1] and a value of 0 falls outside it.
                        if (System.Math.Abs(min) < 0.001f && System.Math.Abs(max) < 0.001f)
                        {
                            min = -2;
                            max = -1;
                        }
                    }

                    // Both bounds are inclusive.
                    if (min <= value && value <= max)
                    {
                        ui.SetResult(str + " " + LocalizationSettings.GetLocalizedString(5026) + " " + value.ToString() + " " + unit);

                        actualText = str + " " + LocalizationSettings.GetLocalizedString(5026) + " " + value.ToString() + " " + unit;
                        ResultData.Blocks.Last().Add(new Case(actualText, "", LocalizationSettings.GetLocalizedString(3757)));

                        score += variablesSuccess / _variables.Count;
                    }
                    else
                    {
                        // Rows for wrong answers pass a second string that holds the expected
                        // target and unit.
                        ui.SetResult(str + " " + LocalizationSettings.GetLocalizedString(5026) + " " + value.ToString() + " " + unit,
                                     str + "\n" + LocalizationSettings.GetLocalizedString(5042) + " " + target.ToString() + " " + unit);

                        actualText = str + " " + LocalizationSettings.GetLocalizedString(5026) + " " + value.ToString() + " " + unit;
                        rightText = str + "\n" + LocalizationSettings.GetLocalizedString(5042) + " " + target.ToString() + " " + unit;
                        
                        ResultData.Blocks.Last().Add(new Case(actualText, rightText, LocalizationSettings.GetLocalizedString(3758)));
                    }
                }
                else
                {
                    // A non-numeric dropdownValue leaves dropID at 0.
                    int.TryParse(dropdownValue, out int dropID);

                    // textValue is null when the table has no text entry for this variable; that
                    // case takes the last branch, which does no comparison.
                    System.Tuple<string, string> textValue = tableManager.GetTextValue(_variables[i].variable);

                    string textToTable = tableManager.GetDropdownValueById(_variables[i].variable, dropID);

                    if (textValue != null)
                    {
                        // Item1 is compared as a string with the configured dropdownValue, not
                        // with the parsed dropID.
                        if (dropdownValue == textValue.Item1)
                        {
                            ui.SetResult(str + " " + textValue.Item2);

                            ResultData.Blocks.Last().Add(new Case(str + " " + textValue.Item2, "", LocalizationSettings.GetLocalizedString(3757)));

                            score += variablesSuccess / _variables.Count;
                        }
                        else
                        {
                            ui.SetResult(str + " " + textValue.Item2, str + "\n" + LocalizationSettings.GetLocalizedString(5051) + " " + textToTable);

                            actualText = str + " " + textValue.Item2;
                            rightText = str + "\n" + LocalizationSettings.GetLocalizedString(5051) + " " + textToTable;

                            ResultData.Blocks.Last().Add(new Case(actualText, rightText, LocalizationSettings.GetLocalizedString(3758)));
                        }
                    }
                    else
                    {
                        ui.SetResult(LocalizationSettings.GetLocalizedString(5058), str + "\n" + LocalizationSettings.GetLocalizedString(5051) + " " + textToTable);

                        actualText = LocalizationSettings.GetLocalizedString(5058);
                        rightText = str + "\n" + LocalizationSettings.GetLocalizedString(5051) + " " + textToTable;

                        ResultData.Blocks.Last().Add(new Case(actualText, rightText, LocalizationSettings.GetLocalizedString(3758)));
                    }
                }
            }
        }
        else
        {
            // With no variables, the conclusion carries the full 100 points.
            conclusionSuccess += 70.0f;
        }

        TMPro.TextMeshProUGUI conclusionHeader = _tableResultPanel.AddTextCategory();
        conclusionHeader.text = Localization.LocalizationSettings.GetLocalizedString(3759);
        ResultData.AddHeader(conclusionHeader.text);

        // actual stays null until SetActualConclusion runs. The null branch still draws a row,
        // records it with the same status text as wrong cases, and adds no points.
        if (_conclusion.actual != null)
        {
            ResultUI conclusionUi = _tableResultPanel.AddResultUI();

            if (_conclusion.isRight)
            {
                conclusionUi.SetResult(_conclusion.right);

                ResultData.Blocks.Last().Add(new Case("", _conclusion.right, LocalizationSettings.GetLocalizedString(3757)));

                score += conclusionSuccess;
            }
            else
            {
                conclusionUi.SetResult(_conclusion.actual, _conclusion.right);

                ResultData.Blocks.Last().Add(new Case(_conclusion.actual, _conclusion.right, LocalizationSettings.GetLocalizedString(3758)));
            }
        }
        else
        {
            _tableResultPanel.AddResultUI().SetResult(_conclusion.actual, _conclusion.right);

            ResultData.Blocks.Last().Add(new Case(_conclusion.actual, _conclusion.right, LocalizationSettings.GetLocalizedString(3758)));
        }
        
        // The cast truncates, so 99.99 shows as 99.
        _tableResultPanel.SetResultPercentage((int)score);
    }

    /// <summary>
    /// min, max and target are used only by numeric checks; text is used only by dropdown checks.
    /// </summary>
    public class Variable 
    {
        public string variable, view, measurement, text;
        public float min, max, target;
    }

    /// <summary>
    /// right is the expected conclusion text; actual is the submitted one.
    /// </summary>
    class Conclusion 
    {
        public string actual, right;
        public bool isRight;
    }
}
