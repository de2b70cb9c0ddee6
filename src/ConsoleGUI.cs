/*
 * The console's view, loaded from Prefabs/ConsoleGUI. It shows the lines the console wrote and a
 * status line above its input field, which F12 shows and hides with them; Console reads the lines
 * typed into the input field on its next update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ConsoleGUI : MonoBehaviour
{
    [SerializeField] private InputField input;
    [SerializeField] private Text output;
    [SerializeField] private Text status;

    private Queue<string> _input = new Queue<string>();
    private bool _isOpen;

    private void Awake()
    {
        // A copy made from the prefab starts with its own empty queue.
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
        output.gameObject.SetActive(open);
        status.gameObject.SetActive(open);
    }

    public void AddLine(string line)
    {
        output.text += line + "\n";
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
        this.status.text = status ?? "";
    }
}
