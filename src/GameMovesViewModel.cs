using UnityEngine;

/// <summary>
/// Rebuilds the move count text every frame; requires an object named "Controller" with a
/// GameController.
/// </summary>
[RequireComponent (typeof(UILabel))]
public class GameMovesViewModel : MonoBehaviour 
{
	public string localizationKey;
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
        GetComponent<UILabel>().text = Localization.Get(localizationKey) + " " + GameObject.Find("Controller").GetComponent<GameController>().GetNumberOfMovementsText();
	}
}
