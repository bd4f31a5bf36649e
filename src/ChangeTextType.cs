/*
 * Each time the popup is enabled, its PopUpText label gets the message for switching draw type:
 * the draw-three text while single draw is set, the draw-one text otherwise.
 */
using UnityEngine;

public class ChangeTextType : MonoBehaviour {

    private void OnEnable()
    {
        if (Game.GetInstance().userPrefs.drawType.Equals(Game.DrawType.DRAW_SINGLE))
        {
            transform.FindChild("PopUpText").GetComponent<UILabel>().text = Localization.Get("popup_change_draw_three_type_message");
        }
        else
        {
            transform.FindChild("PopUpText").GetComponent<UILabel>().text = Localization.Get("popup_change_draw_one_type_message");
        }
    }

	void Update () {
	
	}
}
