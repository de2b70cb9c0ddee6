using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    /// <summary>
    /// Panel that switches its root on and off. It fills the block palette: a pressed block goes
    /// into the container last clicked (the formula itself at first), and "=" shows what the blocks
    /// make. A value typed in a table input goes to the table under the input's name, and the
    /// table's cells compute again.
    /// </summary>
    public class FormulaPanel : MonoBehaviour, IActivationPanel
    {
        [SerializeField] public GameObject _root;

        [SerializeField] public ElementContainer _elementContainer;
        [SerializeField] public UnitNumber _pUnitNumber;
        [SerializeField] public UnitOperator _pUnitOperator;
        [SerializeField] public UnitDivision _pUnitDivision;
        [SerializeField] public UnitRoot _pUnitRoot;
        [SerializeField] public UnitSquare _pUnitSquare;

        [SerializeField] public Unit _formula;
        [SerializeField] public FormulaNumeration _formulaNumeration;
        [SerializeField] public Text _result;

        [SerializeField] public TableEditor _tableEditor;
        [SerializeField] public List<InputField> _tableInputs = new List<InputField>();

        Unit _target;

        public void SetActivePanel(bool value)
        {
            _root.SetActive(value);
        }

        void Start()
        {
            var numerable = _formulaNumeration._numerableManager;

            _target = _formula;
            Select(_formula);

            for (int i = 0; i <= 9; i++)
            {
                string digit = i.ToString();
                _elementContainer.AddNumber(digit, () => Put(_pUnitNumber, "Number:" + digit).SetText(digit));
            }
            foreach (string sign in new[] { "+", "-", "*", "(", ")", "sin(" })
                _elementContainer.AddOperator(sign, () => Put(_pUnitOperator, sign).SetText(sign));
            _elementContainer.AddOperator("Division", () => Put(_pUnitDivision, "Division"));
            _elementContainer.AddOperator("Radical", () => Put(_pUnitRoot, "Radical"));
            _elementContainer.AddOperator("Square", () => Put(_pUnitSquare, "Square"));
            _elementContainer.AddOperator("=", () => _result.text =
                numerable.SolveString(_formulaNumeration.Numerate(_formula.transform)).ToString(CultureInfo.InvariantCulture));

            _tableEditor.Init(FindObjectOfType<TaskPanel>(), numerable);
            foreach (InputField input in _tableInputs)
            {
                input.onEndEdit.AddListener(text =>
                {
                    _tableEditor.AddNumber(input.name, double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : 0);
                    numerable.ChangeValues();
                });
            }
        }

        /// <summary>
        /// The block is named as the formula reader knows it. Its parts that hold blocks are
        /// selected by clicking them.
        /// </summary>
        T Put<T>(T prefab, string name) where T : Unit
        {
            T unit = Instantiate(prefab);
            unit.name = name;

            foreach (Unit container in unit.GetComponentsInChildren<Unit>())
                if (container != unit)
                    Select(container);

            _target.AddChild(unit, _target._childs.Count);
            return unit;
        }

        void Select(Unit container)
        {
            container.GetComponent<Button>().onClick.AddListener(() => _target = container);
        }
    }
}
