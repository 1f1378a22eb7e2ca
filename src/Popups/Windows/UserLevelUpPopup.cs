/*
 * User level-up popup that fills in the new level and three award values from the command. When
 * max bet is zero, it hides the max-bet column and spreads the two remaining awards evenly. It
 * then tracks the level-up, and OnDestroy tracks the close.
 */
using System.Collections;
using Popups.Data;
using UnityEngine;

namespace Popups.Windows
{

    public class UserLevelUpPopup : BasePopup
    {
        public override void InitPopupContent(PopupData popupData)
        {
            base.InitPopupContent(popupData);

            // popupData must be a UserLevelUpPopupData with a non-null command, since both are
            // used without a check.
            UserLevelUpPopupData levelUpData = popupData as UserLevelUpPopupData;

            transform.Find("UserLevelText").GetComponent<tk2dTextMesh>().text = levelUpData.newLevel.ToString();
            transform.FindChild("AwardsContainer/Awards_0").GetComponent<tk2dTextMesh>().text = levelUpData.command.wheelSpins.ToString();
            transform.FindChild("AwardsContainer/Awards_1").GetComponent<tk2dTextMesh>().text = levelUpData.command.award.ToString();
            // The third value is maxBet multiplied by MainScript.DEFAULT_LINES_AMOUNT, so maxBet 0
            // shows 0 before that column is hidden below.
            transform.FindChild("AwardsContainer/Awards_2").GetComponent<tk2dTextMesh>().text = (levelUpData.command.maxBet*MainScript.DEFAULT_LINES_AMOUNT).ToString();

            tk2dSprite award = transform.FindChild("AwardsContainer/award").GetComponent<tk2dSprite>();
            tk2dSprite fs = transform.FindChild("AwardsContainer/fs").GetComponent<tk2dSprite>();
            
            if (levelUpData.command.maxBet == 0) 
            {
                transform.FindChild("AwardsContainer/Awards_2").gameObject.SetActive(false);
                transform.FindChild("AwardsContainer/maxBet").gameObject.SetActive(false);
                

                //Если максбет не доступен то перемешяем элементы для того что бы картина была ровной
                Vector3 awardPosition = award.transform.position;

                // The offset is three quarters of the award sprite's width: with award at x = 0
                // and width 2, difference is 1.5, so the fs icon moves to -1.5 and award to +1.5.
                float difference = award.GetBounds().size.x * .75f;

                fs.transform.position = new Vector3(awardPosition.x - difference, awardPosition.y, awardPosition.z);
                award.transform.position = new Vector3(awardPosition.x + difference, awardPosition.y, awardPosition.z);

                // Both texts are placed from Awards_1's original x, because it is read again
                // before Awards_1 itself moves: Awards_0 goes to that x minus difference and
                // Awards_1 to that x plus difference.
                Vector3 textPosition = transform.FindChild("AwardsContainer/Awards_1").transform.position;
                textPosition.x -= difference;
                transform.FindChild("AwardsContainer/Awards_0").transform.position = textPosition;

                textPosition = transform.FindChild("AwardsContainer/Awards_1").transform.position;
                textPosition.x += difference;
                transform.FindChild("AwardsContainer/Awards_1").transform.position = textPosition;
            }
            InitCustomCloseItem (transform.Find ("CloseButton").GetComponent<tk2dUIItem> ());
            Hashtable parameters = new Hashtable();
            parameters.Add("new_level",levelUpData.newLevel);
            parameters.Add("bonus_amount",levelUpData.command.award);
            parameters.Add("freespins_amount",levelUpData.command.wheelSpins);
            parameters.Add("max_bet",levelUpData.command.maxBet);
            TrackersModel.Instance.DoTrack(new TrackParamsVO("user:level_up","slot",parameters));
        }

        protected override void OnDestroy()
        {
            TrackersModel.Instance.DoSimpleTrack("user:level_up:close", null, "slot");
            base.OnDestroy();
        }
    }
}
