using UnityEngine;

/// <summary>
/// Pulls its text from the callback every frame; with no callback the label keeps its text.
/// </summary>
[RequireComponent (typeof(UILabel))]
public class ChangeLabelValueScript : MonoBehaviour
{
    public delegate string GetValueEvent();
    private GetValueEvent _valueChanged;

    public GetValueEvent ValueChanged
    {
        set { _valueChanged = value; }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (_valueChanged != null)
            GetComponent<UILabel>().text = _valueChanged();
	}
}
