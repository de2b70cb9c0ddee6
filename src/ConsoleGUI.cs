/*
 * The console's view, loaded from Prefabs/ConsoleGUI. It keeps the lines the console wrote, a
 * status line and the lines typed into its input field, which F12 shows and hides; Console reads
 * the typed lines on its next update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConsoleGUI : MonoBehaviour
{
    [SerializeField] private InputField input;

    private List<string> _lines = new List<string>();
    private Queue<string> _input = new Queue<string>();
    private bool _isOpen;
    private string _status = "";

    private void Awake()
    {
        // A copy made from the prefab starts with its own empty lists.
        _lines = new List<string>();
        _input = new Queue<string>();
        input.onEndEdit.AddListener(line =>
        {
            Submit(line);
            input.text = "";
        });
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.F12))
            SetOpen(!_isOpen);
    }

    public void SetOpen(bool open)
    {
        _isOpen = open;
        input.gameObject.SetActive(open);
    }

    public void AddLine(string line)
    {
        _lines.Add(line);
    }

    /// <summary>
    /// A line typed into the console and submitted; Console runs it on its next update.
    /// </summary>
    public void Submit(string line)
    {
        if (!string.IsNullOrWhiteSpace(line))
            _input.Enqueue(line);
    }

    /// <summary>
    /// Hands over the submitted lines, oldest first, and forgets them.
    /// </summary>
    public List<string> TakeInput()
    {
        var lines = new List<string>(_input);
        _input.Clear();
        return lines;
    }

    public void SetStatus(string status)
    {
        _status = status ?? "";
    }
}
