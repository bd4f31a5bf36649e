/*
 * Runs the screen where the player picks draw-one or draw-three before a new game. Start asks the
 * current Android activity for its store name to show or hide the more-games button. It then
 * places banners at the bottom, hooks banner-metric changes and native back and menu events, and
 * restyles both option buttons for single or multi mode. OnDestroy removes those same hooks.
 * Choosing a draw type saves it to user prefs, loads NewGameScene and calls ShowStartMatch.
 */
using UnityEngine;
using Renvarix;
using Renvarix.Solitaire.Plugins.Implementations;
using Renvarix.Android;

public class ChooseDrawTypeController : MonoBehaviour 
{
	public GameObject _solitaireLogo;
	public GameObject moreGamesButton;

	void Start () 
	{
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		string currentStore = activity.Call<string>("currentStore");
		
		// Only an exact, case-sensitive "playstore" shows the button; any other store name hides
		// it.
		if (currentStore.Equals("playstore"))
		{
			moreGamesButton.SetActive(true);
		}
		else
		{
			moreGamesButton.SetActive(false);
		}

		SmartAds.SharedInstance.SetupBannerContainerGravity(Gravity.BOTTOM);

		// Subscribing and then calling once places the logo for the current metrics, even if no
		// banner event fires later.
		BannerMetricsHelper.onBannerMetricsDelegate += AdjustCurrentScene;
        AdjustCurrentScene();

        AnalyticsController.googleAnalytics.LogScreen("Solitaire Single Player Choose Draw Type Screen");

		RenvarixLib.instance.eventDispatcher.addListener ("native_back_pressed", BackButtonPressed);
		RenvarixLib.instance.eventDispatcher.addListener ("native_menu_pressed", MenuButtonPressed);

		Transform drawOnePanel = FindOptionsGrid().Find("DrawOneButton");
		Transform drawThreePanel = FindOptionsGrid().Find("DrawThreeButton");
		ChangeButtonLayout(drawOnePanel);
		ChangeButtonLayout(drawThreePanel);
	}

	void AdjustCurrentScene () 
	{
		// With banner metrics the logo's top anchor sits 92 units below its reference, and without
		// them it sits 160.
		if (Singleton<BannerMetricsHelper>.Instance.hasBannerRectMetrics) 
		{
			_solitaireLogo.GetComponent<UISprite>().topAnchor.absolute = -92;
		} else
		{
			_solitaireLogo.GetComponent<UISprite>().topAnchor.absolute = -160;
		}
	}

    void ChangeButtonLayout(Transform obj)
    {
        var sprite = obj.GetComponent<UISprite>();
        // A mode other than SINGLE or MULTI leaves the sprite and labels as they were. The button
        // states below still copy whatever sprite name is current.
        if (Game.GetInstance().userPrefs.gameMode == Game.Mode.SINGLE)
        {
            sprite.spriteName = "lobby_btnYellow_9slice";
            obj.Find("LabelMulti").gameObject.SetActive(false);
            obj.Find("LabelSingle").gameObject.SetActive(true);
        }
        else if (Game.GetInstance().userPrefs.gameMode == Game.Mode.MULTI)
        {
            sprite.spriteName = "lobby_btnOrange_9slice";
            obj.Find("LabelMulti").gameObject.SetActive(true);
            obj.Find("LabelSingle").gameObject.SetActive(false);

        }
        
        UIButton button = obj.GetComponent<UIButton>();
        button.normalSprite = sprite.spriteName;
        button.hoverSprite = sprite.spriteName;
        // For example, "lobby_btnYellow_9slice" gives the pressed sprite
        // "lobby_btnYellow_9slice_down".
        button.pressedSprite = sprite.spriteName + "_down";

        sprite.MarkAsChanged();
    }

	void OnDestroy ()
	{
		// Drops exactly the hooks added in Start, so the events no longer reach a destroyed
		// controller.
		BannerMetricsHelper.onBannerMetricsDelegate -= AdjustCurrentScene;
		RenvarixLib.instance.eventDispatcher.dropListener ("native_back_pressed", BackButtonPressed);
		RenvarixLib.instance.eventDispatcher.dropListener ("native_menu_pressed", MenuButtonPressed);
	}

	public void OnMoreGamesButtonPressed()
	{
		Singleton<SolitairePlugins>.Instance.ShowMoreGamesMenu();
	}

	public void OnDrawOneButtonPressed () 
	{
		// The draw type is saved before the level loads, so the new scene can read it.
		Game.GetInstance ().userPrefs.ChangeDrawType(Game.DrawType.DRAW_SINGLE);
		Application.LoadLevel("NewGameScene");
		SmartAds.SharedInstance.ShowStartMatch();
	}

	public void OnDrawThreeButtonPressed () 
	{
		Game.GetInstance ().userPrefs.ChangeDrawType(Game.DrawType.DRAW_THREE);
		Application.LoadLevel("NewGameScene");
		SmartAds.SharedInstance.ShowStartMatch();
	}	
	
	public void OnBackButtonPressed () {
		Application.LoadLevel ("StartScreenScene");
	}

	/// <summary>
	/// The native back key does the same as the on-screen back button.
	/// </summary>
	private void BackButtonPressed(IEvent evnt) {
		Application.LoadLevel ("StartScreenScene");
	}

	private void MenuButtonPressed(IEvent evnt) {
		//Nothing
	}

	private Transform FindOptionsGrid()
	{	
		return transform.Find("GameOptionsGrid");
	}
}
