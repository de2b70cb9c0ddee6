/*
 * Draws a measuring line between two points shifted along x by an offset, with end circles, short
 * horizontal ticks back to the original points, and a label showing the distance multiplied by
 * 1000 and rounded, followed by a localized suffix. The suffix is loaded in Start.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;

public class TestLine : MonoBehaviour
{
    [SerializeField] private Text text;
    /// <summary>
    /// SetLineRenderer uses indexes 0 and 1, so at least two circles are needed.
    /// </summary>
    [SerializeField] private Image[] circles;
    [SerializeField] private LineRenderer[] horLines = new LineRenderer[2];
    [SerializeField] private LineRenderer vertLine;
    
    private string _measurement;
    
    private void Start ()
    {
        _measurement = LocalizationSettings.GetLocalizedString(5027);
    }
	
    public void SetLineRenderer (Vector3 hit1, Vector3 hit2, float offset) 
    {
        // Both points shift by the same amount, so the measured distance does not depend on the
        // offset.
        var pt1 = hit1 + new Vector3(offset, 0, 0);
        var pt2 = hit2 + new Vector3(offset, 0, 0);
        
        // Distance text
        text.transform.position = ((pt1 + pt2) / 2) + new Vector3(offset, 0, 0);
        // For example, points 0.2504 apart show as "250" followed by the suffix. A call made
        // before Start adds no suffix, since a null argument formats as empty.
        text.text = string.Format("{0:0}{1}", Vector3.Distance(pt1, pt2) * 1000, _measurement);
		
        // Circles
        circles[0].transform.position = pt1;
        circles[1].transform.position = pt2;
        
        // Hor Lines
        horLines[0].SetPosition(0, pt1);
        // Since only x was shifted, this end equals hit1, so each tick runs from the shifted point
        // back to the original hit.
        horLines[0].SetPosition(1, new Vector3(hit1.x, pt1.y, pt1.z));
        
        horLines[1].SetPosition(0, pt2);
        horLines[1].SetPosition(1, new Vector3(hit2.x, pt2.y, pt2.z));
        
        // Vert line
        vertLine.SetPosition(0, pt1);
        vertLine.SetPosition(1, pt2);
    }
}
