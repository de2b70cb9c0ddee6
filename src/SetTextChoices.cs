/*
 * Opens a choice panel at the position of a tapped Text. When an option is picked, its text is
 * copied into that Text and recorded as a texted variable under the id set through SetId. Start
 * creates an empty object under the table editor's parent, and SetUiText moves the panel under it.
 * SetUiText must run before SetText, which writes into the stored Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetTextChoices : MonoBehaviour
{
    public TableEditor _tableEditor;

    public RectTransform _choices;
    Text _text;
    string _id;

    GameObject emptyParent;

    void Start()
    {
        emptyParent = new GameObject();
        emptyParent.name = "EmptyParent";
        emptyParent.transform.parent = _tableEditor.transform.parent;
    }

    public void SetUiText(Text text)
    {
        _choices.gameObject.SetActive(true);

        _choices.parent = emptyParent.transform;
        // The panel is placed at the tapped Text's world position.
        _choices.position = text.transform.position;

        _text = text;
    }
    public void SetText(Text text)
    {
        _text.text = text.text;
        _tableEditor._numerableManager.AddTextedVariable(_id, _text.text);

        _choices.gameObject.SetActive(false);
    }

    public void SetId(string id)
    {
        _id = id;
    }
}
