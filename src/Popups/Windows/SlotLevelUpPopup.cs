/*
 * Slot level-up popup that shows the new slot level and, when a command is present, its three
 * award values. It also loads the current slot's icon into a texture and sends a level-up tracking
 * event. If the icon is not cached yet, it waits for iconLoadedEvent and applies the texture when
 * the matching id arrives; OnDestroy drops that subscription.
 */
using System.Collections;
using Popups.Data;
using UnityEngine;

namespace Popups.Windows
{

    public class SlotLevelUpPopup : BasePopup
    {
        private SlotDescriptionData _slotData;
        private Texture2D _customTextureForIcon;

        public override void InitPopupContent(PopupData popupData)
        {
            base.InitPopupContent(popupData);

            // popupData must be a SlotLevelUpPopupData: with as, any other type gives null and the
            // newLevel access below throws.
            SlotLevelUpPopupData levelUpData = popupData as SlotLevelUpPopupData;

            transform.Find("SlotLevelField").GetComponent<tk2dTextMesh>().text = levelUpData.newLevel.ToString();
            if(levelUpData.command != null)
            {
                transform.FindChild("AwardsContainer/Awards_0").GetComponent<tk2dTextMesh>().text = levelUpData.command.wheelSpins.ToString();
                transform.FindChild("AwardsContainer/Awards_1").GetComponent<tk2dTextMesh>().text = levelUpData.command.award.ToString();
                transform.FindChild("AwardsContainer/Awards_2").GetComponent<tk2dTextMesh>().text = levelUpData.command.hourlyBonus.ToString();
            }
            _slotData = MainScript.gameData.slotData.slotDescription;
            // An empty 0x0 texture that LoadIconToTexture fills; the same instance is reused when
            // the icon arrives later.
            _customTextureForIcon = new Texture2D (0,0,TextureFormat.ARGB32,false);

            bool iconLoaded = GlobalResScript.instance.iconRes.LoadIconToTexture(_customTextureForIcon,_slotData.id);
            if (iconLoaded)
            {
                SetCustomTexture();
            }
            else
            {
                GlobalResScript.instance.iconRes.iconLoadedEvent += IconLoadedHandler;
            }
            InitCustomCloseItem (transform.Find ("CloseButton").GetComponent<tk2dUIItem> ());
            if (levelUpData.command != null)
            {
                Hashtable parameters = new Hashtable();
                parameters.Add("new_level",levelUpData.newLevel);
                parameters.Add("bonus_amount",levelUpData.command.award);
                parameters.Add("freespins_amount",levelUpData.command.wheelSpins);
                parameters.Add("slot_bonus",levelUpData.command.hourlyBonus);
                parameters.Add("wheel_spins",levelUpData.command.wheelSpins);
                TrackersModel.Instance.DoTrack(new TrackParamsVO("slot:level_up:","slot",parameters));
            }
        }

        private void IconLoadedHandler(SlotIconsData iconData)
        {
            // The event fires for any slot's icon, so the texture is applied only for the current
            // slot id and only once that icon is cached.
            if ( iconData.id == _slotData.id && iconData.iconInCache )
            {
                GlobalResScript.instance.iconRes.LoadIconToTexture(_customTextureForIcon,_slotData.id);
                SetCustomTexture();
            }
        }

        private void SetCustomTexture ()
        {
            SpriteRenderer iconRenderer = transform.Find ("Circles/SlotIconMaskedSprite").GetComponent<SpriteRenderer> ();
            // Renderer.material gives this renderer its own material instance, so swapping
            // _MainTex does not change other sprites that share the material.
            iconRenderer.material.SetTexture("_MainTex",_customTextureForIcon);
        }

        protected override void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so this also runs when the
            // icon loaded at once.
            GlobalResScript.instance.iconRes.iconLoadedEvent -= IconLoadedHandler;
            base.OnDestroy();
        }
    }
}
