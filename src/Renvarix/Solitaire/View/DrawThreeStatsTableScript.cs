/*
 * Same flow as the draw-one table, reading DrawThreeStatistics instead. While created is false, it
 * sets the title from statsTableName and populates the rows; after that, enabling the table or
 * calling RefreshStats only updates them.
 */
using UnityEngine;
using Renvarix.Solitaire;

namespace Renvarix.Solitaire.View
{
	public class DrawThreeStatsTableScript : GameStatisticsTableScript 
	{
		// Use this for initialization
		void OnEnable()
		{
			if (!created)
			{	
				
				transform.FindChild("Label").GetComponent<UILabel>().text = Localization.Get(statsTableName);		
				PopulateStats( GenerateStatsItemList( localizationKeyList, GetStatsValues( Game.GetInstance().userPrefs.DrawThreeStatistics ) ) );
			}
			else
			{
				UpdateStats( GenerateStatsItemList( localizationKeyList, GetStatsValues( Game.GetInstance().userPrefs.DrawThreeStatistics ) ) );
			}
			
		}
		
		public override void RefreshStats(IEvent evnt)
		{
			UpdateStats( GenerateStatsItemList( localizationKeyList, GetStatsValues( Game.GetInstance().userPrefs.DrawThreeStatistics ) ) );
		}
	}
}
