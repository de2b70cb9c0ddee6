/*
 * Holds the theme's named colors and its lists of text, button and text-button styles, which UI
 * components look up by index. The Add methods create a list on first use, and the Remove methods
 * delete by index. SortDictionary orders color indices by name, and GetColorById uses that order
 * to turn a sorted position into a color.
 */
using System;
using System.Collections.Generic;
using FlexibleUI.Data;
using UnityEngine;

namespace FlexibleUI.ScriptableObjects
{
    [CreateAssetMenu(menuName = "FlexibleUITheme")]
    public class UITheme : ScriptableObject
    {
        /// <summary>
        /// The JSON paths below are built from this prefix inside the streaming assets folder.
        /// </summary>
        private static readonly string DataPath = Application.streamingAssetsPath + "/Data/";
        private readonly string _styleSheetPath = DataPath + "StyleSheet.json";
        private readonly string _textStylesPath = DataPath + "TextStyles.json";
        private readonly string _buttonStylesPath = DataPath + "ButtonStyles.json";
        private readonly string _textButtonStylesPath = DataPath + "TextButtonStyles.json";
        
        [SerializeField]
        private NamedColor[] colors;

        [SerializeField, HideInInspector]
        private List<TextStyle> textStyles;

        [SerializeField, HideInInspector]
        private List<ButtonStyle> buttonStyles;

        [SerializeField, HideInInspector]
        private List<TextButtonStyle> textButtonStyles;
        
        
        public NamedColor[] Colors => colors;
        public List<TextStyle> TextStyles => textStyles;
        public List<ButtonStyle> ButtonStyles => buttonStyles;

        public List<TextButtonStyle> TextButtonStyles => textButtonStyles;

        /// <summary>
        /// Returns the original color indices ordered by color name. For example, with names Red,
        /// Blue, Red, the second Red is renamed Red+ in the asset itself. The map becomes Red→0,
        /// Blue→1, Red+→2. Sorting gives Blue, Red, Red+, so the result is 1, 0, 2.
        /// </summary>
        public List<object> SortDictionary()
        {
            List<string> colorNames = new List<string>();
            List<object> objectsId = new List<object>();

            for (int i = 0; i < colors.Length; i++)
            {
                colorNames.Add(colors[i].name);
                objectsId.Add(i);
            }

            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            for (int i = 0; i < colorNames.Count; i++)
            {
                // A repeated name gets '+' appended until it is new (Red, Red+, Red++), both in the
                // colors array and in the key list, so the Add below does not collide with an
                // earlier key.
                while (dictionary.ContainsKey(colorNames[i]))
                {
                    colors[i].name += "+";
                    colorNames[i] = colors[i].name;
                }

                dictionary.Add(colorNames[i], objectsId[i]);
            }
            
            colorNames.Sort();

            List<object> objects = new List<object>();
            for (int i = 0; i < colorNames.Count; i++)
            {
                objects.Add(dictionary[colorNames[i]]);
            }

            return objects;
        }


        public void AddButtonStyle()
        {
            buttonStyles ??= new List<ButtonStyle>();
            buttonStyles.Add(new ButtonStyle());
        }

        /// <summary>
        /// id must be a valid index, and the list must already exist.
        /// </summary>
        public void RemoveButtonStyle(int id)
        {
            buttonStyles.RemoveAt(id);
        }

        public void AddTextStyle()
        {
            textStyles ??= new List<TextStyle>();
            textStyles.Add(new TextStyle());
        }

        public void RemoveTextStyle(int id)
        {
            textStyles.RemoveAt(id);
        }

        public void AddTextButtonStyle()
        {
            textButtonStyles ??= new List<TextButtonStyle>();
            textButtonStyles.Add(new TextButtonStyle());
        }

        public void RemoveTextButtonStyle(int id)
        {
            textButtonStyles.RemoveAt(id);
        }


        /// <summary>
        /// id is a position in the name-sorted order, not a raw array index. With the example
        /// above, id 0 returns Blue. The order is recomputed on every call.
        /// </summary>
        public Color GetColorById(int id)
        {
            var sortDictionary = SortDictionary();
            return colors[(int) sortDictionary[id]].color;
        }
    }
}
