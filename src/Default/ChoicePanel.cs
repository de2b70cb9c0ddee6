/*
 * Builds the main choice menu: InitChoice fills a fixed list of choices, instantiates one
 * ChoiceElmnt per entry with layout dividers between them, and wires the back element so it
 * reopens the menu. SetActivePanel keeps the menu root and the back button in opposite states.
 */
using System;
using Data;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Default
{
    [Serializable]
    public class Choice
    {
        public int ID;
        public string Name;
    }

    public class ChoicePanel : MonoBehaviour
    {
        [SerializeField] private GameObject _root;
        [SerializeField] private Transform _container;
        [SerializeField] private GameObject _prefChoiceElmnt;
        [SerializeField] private BackElmnt _backElmnt;

        private ChoiceElmnt[] _choiceElmnts = new ChoiceElmnt[0];

        public ChoiceElmnt[] ChoiceElmnts => _choiceElmnts;
        public BackElmnt BackElmnt => _backElmnt;

        private List<Choice> _data = new();

        public void SetActivePanel(bool value)
        {
            _root.SetActive(value);
            _backElmnt.SetActiveElmnt(!value);
        }

        /// <summary>
        /// Each call appends the two entries again and adds another OnClickBack handler.
        /// </summary>
        public void InitChoice()
        {
            LoadData();
            _choiceElmnts = new ChoiceElmnt[_data.Count];

            for (int i = 0; i < _data.Count; i++)
            {
                GameObject elmnt = Instantiate(_prefChoiceElmnt);
                elmnt.transform.SetParent(_container, false);
                _choiceElmnts[i] = elmnt.GetComponent<ChoiceElmnt>();
                _choiceElmnts[i].SetID(_data[i].ID);
                _choiceElmnts[i].SetText(_data[i].Name);

                // A 150-unit spacer follows the elements at indexes 0 and 3. With the two loaded
                // entries only the one after index 0 is made, giving element, divider, element.
                if (i is 0 or 3)
                {
                    GetDivider();
                }
            }

            _backElmnt.OnClickBack += () =>
            {
                SetActivePanel(true);
            };
        }

        private GameObject GetDivider()
        {
            GameObject divider = new GameObject("Divider");
            divider.transform.SetParent(_container, false);
            LayoutElement layoutElement = divider.AddComponent<LayoutElement>();
            layoutElement.preferredHeight = 150f;
            return divider;
        }

        private void LoadData()
        {
            // Two fixed entries with ids 1 and 5. SetActivePanel(true) also opens the menu and
            // hides the back button as the data loads.
            _data.Add(new Choice() {ID = 1, Name = "ОПЫТЫ"});
            _data.Add(new Choice() {ID = 5, Name = "ВЫХОД"});
            SetActivePanel(true);
        }
    }
}
