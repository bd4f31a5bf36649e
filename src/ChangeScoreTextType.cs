/*
 * Each time the popup is enabled, its PopUpText label gets the message for the other score mode:
 * the Vegas message when the game is not Vegas, the standard one otherwise.
 */
using UnityEngine;

public class ChangeScoreTextType : MonoBehaviour
{

    private void OnEnable()
    {
        if (!Game.GetInstance().IsVegas())
        {
            transform.FindChild("PopUpText").GetComponent<UILabel>().text = Localization.Get("popup_change_score_mode_vegas_message");
        }
        else
        {
            transform.FindChild("PopUpText").GetComponent<UILabel>().text = Localization.Get("popup_change_score_mode_standard_message");
        }
    }

    void Update()
    {

    }
}
