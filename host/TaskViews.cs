// The task sheet and what hangs on it in the lab scene: the task panel (its text, formula, image and
// conclusion prefabs, and the cell prefabs its tables are built from), the results panel with its
// rows and the submit form, the calculator, and the formula panel: formula blocks put together from
// a palette, and a hand-built table whose cells compute per row.
using System.Reflection;
using Default;
using ExpressionCells;
using ExpressionCells.Components;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    internal static class TaskViews
    {
        // String ids of the labels.
        private const int Close = 6, Surname = 9600, Class = 9601, Submit = 9602, Next = 9603, Calculate = 9604, Formulas = 9605;

        public static TaskPanel Task(GameObject lab)
        {
            var task = Build.View<TaskPanel>(lab, "TaskPanel", true);
            var tables = task.gameObject.AddComponent<TableManager>();
            var checker = task.gameObject.AddComponent<TaskChecker>();
            var (root, scroll, button, arrow) = LabViews.Sliding(task.gameObject);
            task._settings = new TaskPanel.ManageSettings { root = root, scrollRect = scroll, btnShowHide = button, imgShowHide = arrow };
            Build.Set(task, "_prefTextTask", Prefabs.Asset(() => new GameObject("TaskText", typeof(RectTransform), typeof(TextMeshProUGUI))).GetComponent<TextMeshProUGUI>());
            Build.Set(task, "_prefImage", Prefabs.Asset(() => new GameObject("TaskImage", typeof(RectTransform), typeof(Image))).GetComponent<Image>());
            Build.Set(task, "_conclusionUI", Prefabs.Asset(() =>
            {
                var conclusion = new GameObject("Conclusion", typeof(RectTransform), typeof(Toggle), typeof(ConclusionUI));
                var choice = conclusion.GetComponent<ConclusionUI>();
                Build.Set(choice, "_text", Build.Text(conclusion, "Label"));
                choice._taskChecker = checker; // set again by the panel; given so the field rule makes none
                return conclusion;
            }));
            Build.Set(tables, "textPrefab", Cell("Text", typeof(TextMeshProUGUI)));
            Build.Set(tables, "inputPrefab", Cell("Input", typeof(TMP_InputField)));
            Build.Set(tables, "dropdownPrefab", Cell("Dropdown", typeof(TMP_Dropdown)));
            return task;
        }

        // A table cell: the Cell on the cell's object, its value on the child it points at.
        private static GameObject Cell(string name, System.Type value) => Prefabs.Asset(() =>
        {
            var go = new GameObject("Cell", typeof(RectTransform), typeof(Cell));
            go.GetComponent<Cell>().dataObject = Build.Child(go, name, value);
            return go;
        });

        public static TableResultPanel Results(GameObject lab)
        {
            var panel = Build.View<TableResultPanel>(lab, "TableResultPanel");
            var go = panel.gameObject;
            panel._textCategory = Build.Text(go, "Category");
            Build.Set(panel, "_resultContainer", Build.Child(go, "Results", typeof(VerticalLayoutGroup)).transform);
            Build.Set(panel, "_prefabResultUI", Prefabs.Asset(() =>
            {
                var row = new GameObject("ResultUI", typeof(RectTransform));
                var result = row.AddComponent<ResultUI>();
                Build.Set(result, "_txtActual", Build.Text(row, "Actual"));
                Build.Set(result, "_txtRight", Build.Text(row, "Right"));
                Build.Set(result, "_markRight", Build.Text(row, "MarkRight").gameObject);
                Build.Set(result, "_markWrong", Build.Text(row, "MarkWrong").gameObject);
                row.transform.Find("MarkRight").GetComponent<TextMeshProUGUI>().text = "✓";
                row.transform.Find("MarkWrong").GetComponent<TextMeshProUGUI>().text = "✗";
                return row;
            }));
            panel._resultPercentage = Build.Text(go, "Score");
            Build.Set(panel, "nextButton", Build.Button(go, "Next", Next));
            var submit = Build.View<SubmitResultPanel>(go, "SubmitResultPanel");
            foreach (var (field, name, id) in new[] { ("_inputName", "Name", Ids.Name), ("_inputSurname", "Surname", Surname), ("_inputClass", "Class", Class) })
            {
                var input = Build.Child<TMP_InputField>(submit.gameObject, name);
                Build.Label(input.gameObject, "Label", id);
                Build.Set(submit, field, input);
            }
            Build.Set(submit, "_btnSubmit", Build.Button(submit.gameObject, "Submit", Submit));
            Build.Set(submit, "_btnClose", Build.Button(submit.gameObject, "Close", Close));
            Build.Set(panel, "submitResultsPanel", submit);
            return panel;
        }

        /// <summary>The lab's tools on its canvas: the calculator and the formula panel, each with the button that opens it.</summary>
        public static void Tools(GameObject canvas)
        {
            Calculator(canvas);
            FormulaPanel(canvas);
        }

        // The calculator's keys fire on pointer down through their EventTrigger.
        private static void Calculator(GameObject canvas)
        {
            var calculator = Build.Child(canvas, "Calculator").AddComponent<global::Calculator>();
            foreach (var field in typeof(global::Calculator).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.FieldType == typeof(Button))
                    field.SetValue(calculator, Build.Child(calculator.gameObject, field.Name, typeof(Image), typeof(Button), typeof(EventTrigger)).GetComponent<Button>());
                else if (field.FieldType == typeof(Text))
                    field.SetValue(calculator, Build.Child(calculator.gameObject, field.Name, typeof(Text), typeof(EventTrigger)).GetComponent<Text>());
            }
            calculator.button_close.text = "×";
            calculator.gameObject.SetActive(false);
            Build.Button(canvas, "CalculatorButton", Calculate).onClick.AddListener(() => calculator.gameObject.SetActive(true));
        }

        // The formula panel: the block palette and the block prefabs, the formula the blocks make
        // and its result, and the hand-built table with its inputs.
        private static void FormulaPanel(GameObject canvas)
        {
            var panel = Build.Child(canvas, "FormulaPanel").AddComponent<FormulaPanel>();
            panel._root = Build.Child(panel.gameObject, "Root");
            panel._root.SetActive(false);
            Build.Button(canvas, "FormulaButton", Formulas).onClick.AddListener(() => panel.SetActivePanel(!panel._root.activeSelf));
            panel._formulaNumeration = panel._root.AddComponent<FormulaNumeration>();
            panel._formulaNumeration._numerableManager = panel._root.AddComponent<NumerableManager>();
            panel._formula = Build.Child(panel._root, "Formula", typeof(ContentController), typeof(Unit), typeof(Button)).GetComponent<Unit>();
            panel._result = Build.Child<Text>(panel._root, "Result");

            var palette = Build.Child(panel._root, "Palette").AddComponent<ElementContainer>();
            palette._transform = palette.transform;
            palette._containerOperator = Build.Child(palette.gameObject, "Operators").transform;
            palette._containerNumber = Build.Child(palette.gameObject, "Numbers").transform;
            palette._containerOperand = Build.Child(palette.gameObject, "Operands").transform;
            palette._pElementButton = Prefabs.Asset(() =>
            {
                var go = new GameObject("ElementButton", typeof(RectTransform), typeof(Image));
                var element = go.AddComponent<ElementButton>();
                element._image = go.GetComponent<Image>();
                element._text = Build.Child<Text>(go, "Text");
                return go;
            }).GetComponent<ElementButton>();
            panel._elementContainer = palette;
            panel._pUnitNumber = Block<UnitNumber>("Number", "");
            panel._pUnitOperator = Block<UnitOperator>("Operator", "");
            panel._pUnitDivision = Block<UnitDivision>("Division", null, "Line", "Top", "Bottom");
            panel._pUnitRoot = Block<UnitRoot>("Radical", "√", "Tail", "Line", "Radicand");
            panel._pUnitSquare = Block<UnitSquare>("Square", "²");
            Table(panel);
        }

        // A block: its sign, then its parts (a part that holds blocks is a Unit the user selects by
        // clicking it).
        private static T Block<T>(string name, string sign, params string[] parts) where T : Unit => Prefabs.Asset(() =>
        {
            var go = new GameObject(name, typeof(RectTransform));
            var text = sign == null ? null : Build.Child<Text>(go, "Text");
            if (text != null) text.text = sign;
            foreach (var part in parts) Build.Child(go, part, part == "Top" || part == "Bottom" || part == "Radicand" ? new[] { typeof(Unit), typeof(Button) } : new[] { typeof(Image) });
            var unit = go.AddComponent<T>();
            foreach (var (field, value) in new (string, object)[] { ("_text", text), ("_top", Part(go, "Top")), ("_bot", Part(go, "Bottom")),
                         ("_container", Part(go, "Radicand")), ("_middleLineRect", go.transform.Find("Line")) })
                if (typeof(T).GetField(field) != null) Build.Set(unit, field, value);
            return go;
        }).GetComponent<T>();

        private static Unit Part(GameObject block, string name) => block.transform.Find(name)?.GetComponent<Unit>();

        // The hand-built table: per row, the distance and time typed in (each input named by its
        // cell's id) and the speed s / t; under them the average speed.
        private static void Table(FormulaPanel panel)
        {
            var table = Build.Child(panel._root, "Table", typeof(VerticalLayoutGroup)).AddComponent<TableEditor>();
            panel._tableEditor = table;
            var average = new System.Collections.Generic.List<string>();
            for (var row = 1; row <= 3; row++)
            {
                var line = Build.Child(table.gameObject, "Row" + row, typeof(HorizontalLayoutGroup));
                foreach (var id in new[] { "s", "t" }) panel._tableInputs.Add(Build.Child<InputField>(line, id + row));
                var speed = Build.Child(line, "v").AddComponent<TableSimple>();
                speed._tableEditor = table;
                (speed._lineId, speed._id, speed._action) = (row.ToString(), "v" + row, "[s] / [t]");
                speed._txt = Build.Child<Text>(speed.gameObject, "Text");
                average.Add(speed._id);
            }
            var mean = Build.Child(table.gameObject, "Average").AddComponent<TableAverage>();
            (mean._tableEditor, mean._ids, mean._id) = (table, average, "vm");
            mean._txt = Build.Child<Text>(mean.gameObject, "Text");
        }
    }
}
