/*
 * Runs a two-operand on-screen calculator. Start wires each button's pointer-down trigger to a
 * handler. Digit and dot presses build the display string, and an operator press moves the shown
 * value into the left register and arms the next entry to start fresh. Each keystroke re-parses
 * the display into register 0 or 1, depending on whether an operator is pending. Equals computes
 * from the two registers, shows the result and makes it the next left operand.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Globalization;

public class Calculator : MonoBehaviour
{
	
	public Text mainText;
	public Text memoryText;
	public Button
		button_0,
		button_1,
		button_2,
		button_3,
		button_4,
		button_5,
		button_6,
		button_7,
		button_8,
		button_9,
		button_clear,
		button_dot,
		button_plus,
		button_minus,
		button_multiply,
		button_divide,
		button_equal;
	public Text button_close;
	
	/// <summary>
	/// Register 0 holds the left operand and, after equals, the result; register 1 holds the right
	/// operand and is written only by presses made after an operator.
	/// </summary>
	float[] registers = new float[2];
	/// <summary>
	/// The text on screen; the registers are filled by parsing it, so it must stay a string
	/// float.Parse accepts.
	/// </summary>
	string currentNumber = "0";
	string currentOperationToPerform = "";
	/// <summary>
	/// Caps typed input only, dot included; results are shown at whatever length ToString gives.
	/// </summary>
	int maxDigits = 11;
	/// <summary>
	/// shouldClearScreen makes the next digit replace the display instead of extending it; isFirst
	/// true sends typed input to register 0, false to register 1.
	/// </summary>
	bool shouldClearScreen, isFirst = true;
   
	void Start()
	{
		// Each button, and the close label's GameObject, must carry an EventTrigger, or
		// GetComponent returns null and adding the entry throws. Handlers fire on pointer down,
		// not on a finished click.
		EventTrigger trigger_button_0 = button_0.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_0 = new EventTrigger.Entry();
		entry_button_0.eventID = EventTriggerType.PointerDown;
		entry_button_0.callback.AddListener((data) => { OnPointerDown_button_0((PointerEventData)data); });
		trigger_button_0.triggers.Add(entry_button_0);
		
		EventTrigger trigger_button_1 = button_1.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_1 = new EventTrigger.Entry();
		entry_button_1.eventID = EventTriggerType.PointerDown;
		entry_button_1.callback.AddListener((data) => { OnPointerDown_button_1((PointerEventData)data); });
		trigger_button_1.triggers.Add(entry_button_1);
		
		EventTrigger trigger_button_2 = button_2.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_2 = new EventTrigger.Entry();
		entry_button_2.eventID = EventTriggerType.PointerDown;
		entry_button_2.callback.AddListener((data) => { OnPointerDown_button_2((PointerEventData)data); });
		trigger_button_2.triggers.Add(entry_button_2);
		
		EventTrigger trigger_button_3 = button_3.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_3 = new EventTrigger.Entry();
		entry_button_3.eventID = EventTriggerType.PointerDown;
		entry_button_3.callback.AddListener((data) => { OnPointerDown_button_3((PointerEventData)data); });
		trigger_button_3.triggers.Add(entry_button_3);
		
		EventTrigger trigger_button_4 = button_4.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_4 = new EventTrigger.Entry();
		entry_button_4.eventID = EventTriggerType.PointerDown;
		entry_button_4.callback.AddListener((data) => { OnPointerDown_button_4((PointerEventData)data); });
		trigger_button_4.triggers.Add(entry_button_4);
		
		EventTrigger trigger_button_5 = button_5.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_5 = new EventTrigger.Entry();
		entry_button_5.eventID = EventTriggerType.PointerDown;
		entry_button_5.callback.AddListener((data) => { OnPointerDown_button_5((PointerEventData)data); });
		trigger_button_5.triggers.Add(entry_button_5);
		
		EventTrigger trigger_button_6 = button_6.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_6 = new EventTrigger.Entry();
		entry_button_6.eventID = EventTriggerType.PointerDown;
		entry_button_6.callback.AddListener((data) => { OnPointerDown_button_6((PointerEventData)data); });
		trigger_button_6.triggers.Add(entry_button_6);
		
		EventTrigger trigger_button_7 = button_7.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_7 = new EventTrigger.Entry();
		entry_button_7.eventID = EventTriggerType.PointerDown;
		entry_button_7.callback.AddListener((data) => { OnPointerDown_button_7((PointerEventData)data); });
		trigger_button_7.triggers.Add(entry_button_7);
		
		EventTrigger trigger_button_8 = button_8.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_8 = new EventTrigger.Entry();
		entry_button_8.eventID = EventTriggerType.PointerDown;
		entry_button_8.callback.AddListener((data) => { OnPointerDown_button_8((PointerEventData)data); });
		trigger_button_8.triggers.Add(entry_button_8);
		
		EventTrigger trigger_button_9 = button_9.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_9 = new EventTrigger.Entry();
		entry_button_9.eventID = EventTriggerType.PointerDown;
		entry_button_9.callback.AddListener((data) => { OnPointerDown_button_9((PointerEventData)data); });
		trigger_button_9.triggers.Add(entry_button_9);
		
		EventTrigger trigger_button_clear = button_clear.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_clear = new EventTrigger.Entry();
		entry_button_clear.eventID = EventTriggerType.PointerDown;
		entry_button_clear.callback.AddListener((data) => { OnPointerDown_button_clear((PointerEventData)data); });
		trigger_button_clear.triggers.Add(entry_button_clear);
		
		EventTrigger trigger_button_dot = button_dot.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_dot = new EventTrigger.Entry();
		entry_button_dot.eventID = EventTriggerType.PointerDown;
		entry_button_dot.callback.AddListener((data) => { OnPointerDown_button_dot((PointerEventData)data); });
		trigger_button_dot.triggers.Add(entry_button_dot);
		
		EventTrigger trigger_button_minus = button_minus.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_minus = new EventTrigger.Entry();
		entry_button_minus.eventID = EventTriggerType.PointerDown;
		entry_button_minus.callback.AddListener((data) => { OnPointerDown_button_minus((PointerEventData)data); });
		trigger_button_minus.triggers.Add(entry_button_minus);
		
		EventTrigger trigger_button_plus = button_plus.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_plus = new EventTrigger.Entry();
		entry_button_plus.eventID = EventTriggerType.PointerDown;
		entry_button_plus.callback.AddListener((data) => { OnPointerDown_button_plus((PointerEventData)data); });
		trigger_button_plus.triggers.Add(entry_button_plus);
		
		EventTrigger trigger_button_multiply = button_multiply.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_multiply = new EventTrigger.Entry();
		entry_button_multiply.eventID = EventTriggerType.PointerDown;
		entry_button_multiply.callback.AddListener((data) => { OnPointerDown_button_multiply((PointerEventData)data); });
		trigger_button_multiply.triggers.Add(entry_button_multiply);
		
		EventTrigger trigger_button_divide = button_divide.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_divide = new EventTrigger.Entry();
		entry_button_divide.eventID = EventTriggerType.PointerDown;
		entry_button_divide.callback.AddListener((data) => { OnPointerDown_button_divide((PointerEventData)data); });
		trigger_button_divide.triggers.Add(entry_button_divide);
		
		EventTrigger trigger_button_equal = button_equal.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_button_equal = new EventTrigger.Entry();
		entry_button_equal.eventID = EventTriggerType.PointerDown;
		entry_button_equal.callback.AddListener((data) => { OnPointerDown_button_equal((PointerEventData)data); });
		trigger_button_equal.triggers.Add(entry_button_equal);
		
		EventTrigger trigger_button_close = button_close.GetComponent<EventTrigger>();
		EventTrigger.Entry entry_close = new EventTrigger.Entry();
		entry_close.eventID = EventTriggerType.PointerDown;
		entry_close.callback.AddListener((data) => { OnPointerDown_button_close((PointerEventData)data); });
		trigger_button_close.triggers.Add(entry_close);
	}
	
	public void OnPointerDown_button_0(PointerEventData data) { AppendNumber("0"); }
	
	public void OnPointerDown_button_1(PointerEventData data) { AppendNumber("1");}
	
	public void OnPointerDown_button_2(PointerEventData data) { AppendNumber("2");}
	
	public void OnPointerDown_button_3(PointerEventData data) { AppendNumber("3");}
	
	public void OnPointerDown_button_4(PointerEventData data){ AppendNumber("4");}
	
	public void OnPointerDown_button_5(PointerEventData data) { AppendNumber("5");}
	
	public void OnPointerDown_button_6(PointerEventData data) { AppendNumber("6"); }
	
	public void OnPointerDown_button_7(PointerEventData data){ AppendNumber("7");}
	
	public void OnPointerDown_button_8(PointerEventData data) { AppendNumber("8"); }
	
	public void OnPointerDown_button_9(PointerEventData data) { AppendNumber("9"); }
	
	public void OnPointerDown_button_clear(PointerEventData data) { ClearCalcData(); }
	
	public void OnPointerDown_button_dot(PointerEventData data) {
		// A second dot is refused unless a fresh number is due: after 1.5 and +, the dot gives 0.
		// instead of being blocked by the old 1.5.
		if (!currentNumber.Contains(".")|| shouldClearScreen)
		{
			AppendNumber(".");
		}
	}
	
	public void OnPointerDown_button_plus(PointerEventData data) { OperatorPressed("+");}
	
	public void OnPointerDown_button_minus(PointerEventData data)  { OperatorPressed("-");}
	
	public void OnPointerDown_button_multiply(PointerEventData data)  { OperatorPressed("*");}
	
	public void OnPointerDown_button_divide(PointerEventData data)  { OperatorPressed("/");
	}
	
	public void OnPointerDown_button_equal(PointerEventData data)  { PerformOperation(); }
	
	/// <summary>
	/// Only hides the panel; Start runs once per component, so on reactivation the display,
	/// registers and pending operator remain and no listeners are added twice.
	/// </summary>
	public void OnPointerDown_button_close(PointerEventData data) { this.gameObject.SetActive(false); }
	
	/// <summary>
	/// A pending operator is not evaluated here: 2 + 3 + sets register 0 to 3 and keeps only the
	/// newest operator. After equals, the shown result becomes the left operand, which lets results
	/// chain.
	/// </summary>
	void OperatorPressed(string op)
	{
		StoreCurrentNumberInReg(0);
		isFirst = false;
		shouldClearScreen = true;
	
		currentOperationToPerform = op;
		memoryText.text = currentNumber + op;
	}
	
	/// <summary>
	/// The next digit replaces the 0 because shouldClearScreen is set; the operator and both
	/// registers return to empty and zero.
	/// </summary>
	void ClearCalcData()
	{
		isFirst = true;
		shouldClearScreen = true;
		currentOperationToPerform = "";
		currentNumber = "0";
		memoryText.text = "";
		Print();
		for (int i = 0; i < registers.Length; i++)
			registers[i] = 0;
	}
	
	/// <summary>
	/// Works from the registers, not the display, and keeps the operator, so repeated equals
	/// repeats the last step: 12 + 3 = shows 15, and another = shows 18 because register 1 still
	/// holds 3.
	/// </summary>
	void PerformOperation()
	{
		switch (currentOperationToPerform)
		{
			case "":
				break;
			case "+":
				// A display that already reads NaN is left as is.
				if (currentNumber != "NaN")
					currentNumber = (registers[0] + registers[1]).ToString(CultureInfo.InvariantCulture);
				break;
			case "-":
				if (currentNumber != "NaN")
					currentNumber = (registers[0] - registers[1]).ToString(CultureInfo.InvariantCulture);
				break;
			case "*":
				if (currentNumber != "NaN")
					currentNumber = (registers[0] * registers[1]).ToString(CultureInfo.InvariantCulture);
				break;
			case "/":
				if (currentNumber != "NaN")
					currentNumber = (registers[1] == 0) ? "NaN" : (registers[0] / registers[1]).ToString(CultureInfo.InvariantCulture);
				break;
				
			default:
				Debug.LogError("Unknown operation: " + currentOperationToPerform);
				break;
		}
		
		Print();
		memoryText.text = "";
		// The re-parsed result becomes the next left operand; under the invariant culture the text
		// NaN parses to float.NaN.
		StoreCurrentNumberInReg(0);
		isFirst = true;
		shouldClearScreen = true;
	}
	
	void StoreCurrentNumberInReg(int regNumber)
	{
		// Invariant culture keeps . as the decimal separator whatever the device locale, matching
		// the dot AppendNumber inserts. As floats, the registers keep only about seven significant
		// digits of an 11-digit entry.
		registers[regNumber] = float.Parse(currentNumber, CultureInfo.InvariantCulture.NumberFormat);
	}
	
	
	void AppendNumber(string s)
	{
	
		// The display is replaced when it is just 0, so no leading zeros pile up, or when a fresh
		// number is due; otherwise the character is appended below maxDigits and dropped past it.
		if (currentNumber == "0" || shouldClearScreen)
		{
			// A leading dot becomes 0. so the text parses: . then 5 gives 0.5.
			currentNumber = (s == ".") ? "0." : s;
		}
		else if (currentNumber.Length < maxDigits)
		{
			currentNumber += s;
		}
	
		Print();
		
		// Cleared only after the first character is written, so later presses extend this number.
		if (shouldClearScreen)
			shouldClearScreen = false;
		
		// Every keystroke overwrites the active register: typing 1 then 2 before any operator
		// leaves register 0 at 12; after +, register 1 follows the digits instead.
		StoreCurrentNumberInReg(isFirst ? 0 : 1);
	}
	
	void Print()
	{ 
		mainText.text = currentNumber; 
	}
}
