// Stand-in for the game's Resources prefabs (popups/..., popups/offers/..., risk/RiskGameView): blank placeholders,
// built in code because the art and prefab files are not part of this code. Each holds its script and only the
// children and components that it, its items and its containers find.
using System;
using ContainerUtils;
using Popups.Items;
using Popups.Windows;
using UnityEngine;
using static Player.Scenes;

namespace Player
{
    public static class Prefabs
    {
        static readonly string[] LevelUp = { "u:CloseButton", "t:AwardsContainer/Awards_0", "t:AwardsContainer/Awards_1",
            "t:AwardsContainer/Awards_2" };
        static readonly string[] LoginButtons = { "u:CloseButton", "u:LoginButtons/LoginButtonFB", "u:LoginButtons/LoginButtonOK" };
        static readonly string[] Masks = { "k:MinMaskObject", "k:MaxMaskObject" };
        static readonly string[] GiftFriend = { "r:Avatar/UserAvatar", "t:UserName", "u:SelectSwitcher", "n:SelectSwitcher/EnabledMark",
            "u:RemoveButton" };
        static readonly object[] QuickBuy = { typeof(QuickBuyItem), "t:PriceAdditional", "t:PriceResult", "T:OldPrice", "t:PriceMoney",
            "s:CoinsAmount", "S:DoubleBuyMark", "l:OldPriceLine", "u:BuyButton", "n:LineBg", "n:bestPrice", "n:mostPopular" };
        // A vertical list scrolls between the top of its Min mask and the bottom of its Max mask.
        static readonly Vector3 MaxMaskUp = new Vector3(0f, 3f, 0f);

        public static void Register()
        {
            RegisterPopup("SlotLevelUpPopup", Add(null, "SlotLevelUpPopup", [typeof(SlotLevelUpPopup), .. LevelUp,
                "t:SlotLevelField", "i:Circles/SlotIconMaskedSprite"]));
            RegisterPopup("UserLevelUpPopup", Add(null, "UserLevelUpPopup", [typeof(UserLevelUpPopup), .. LevelUp,
                "t:UserLevelText", "s:AwardsContainer/award", "s:AwardsContainer/fs", "n:AwardsContainer/maxBet"]));

            GameObject settings = Add(null, "SettingsPopup", [typeof(SettingsPopup), .. LoginButtons,
                "t:LoginButtons/LoginButtonFB/Title", "t:LoginButtons/LoginButtonOK/Title", "t:PlayerName", "u:RateUs"]);
            Add(settings, "Swtichers/SoundSettingField/SwitcherComponent", typeof(BoxCollider), typeof(SwticherController),
                "l:3_dragger", "n:on", "n:off");
            GameObject lang = Add(settings, "Language/LangToggleButtons", typeof(tk2dUIToggleButtonGroup),
                "o:LangToggleButtonEn", "o:LangToggleButtonRu");
            // The editor saves this array with the prefab. Here it is filled by hand from the
            // toggle buttons just added under the group, and the true argument lets
            // GetComponentsInChildren find them while the new root is still inactive.
            lang.GetComponent<tk2dUIToggleButtonGroup>().toggleBtns = lang.GetComponentsInChildren<tk2dUIToggleButton>(true);
            RegisterPopup("SettingsPopup", settings);

            RegisterPopup("AboutPopup", Add(null, "AboutPopup", typeof(AboutPopup), "u:CloseButton",
                "b:Buttons/SupportLinkButton", "b:Buttons/TermsButton", "b:Buttons/PrivacyPolicyButton"));

            GameObject gifts = Add(null, "FriendsGiftsPopup", typeof(FriendsGiftsPopup), "n:NoGifts",
                "u:HasFriendsButtons/InviteFriendsButton", "u:HasFriendsButtons/SendGiftsButton", "u:CollectAllButton",
                "t:CollectAllButton/Title");
            GameObject list = Add(gifts, "ScrollableContainerV", [typeof(BoxCollider), typeof(ScrollItemsContainerV), .. Masks]);
            list.transform.Find("MaxMaskObject").localPosition = MaxMaskUp;
            Add(list, "ItemsContainer/Item", typeof(FriendScrollItem), "t:UserName", "t:ActionHint", "u:ItemButton",
                "r:Avatar/UserAvatar", "r:ItemBg");
            RegisterPopup("FriendsGiftsPopup", gifts);

            GameObject send = Add(null, "SendGiftsPopup", typeof(SendGiftsPopup), "n:NoMoreFriends",
                "u:NoMoreFriends/InviteMoreFriends", "n:Hint", "u:SendGiftsButton", "u:SelectAllButton");
            list = Add(send, "LeftScrollableContainer", [typeof(BoxCollider), typeof(ScrollItemsContainerV), .. Masks]);
            list.transform.Find("MaxMaskObject").localPosition = MaxMaskUp;
            Add(list, "ItemsContainer/Item", [typeof(SendGiftScrollItem), .. GiftFriend]);
            list = Add(send, "RightScrollableContainer", [typeof(BoxCollider), typeof(SendGiftListScrollableV), .. Masks]);
            list.transform.Find("MaxMaskObject").localPosition = MaxMaskUp;
            Add(list, "ItemsContainer/Item", [typeof(SendGiftSrcollItemRemovable), .. GiftFriend]);
            RegisterPopup("SendGiftsPopup", send);

            RegisterPopup("NoConnectionPopup", Add(null, "NoConnectionPopup", typeof(NoConnectionPopup), "u:PopupActionButton"));

            GameObject noMoney = Add(null, "NotEnoughMoneyPopup", typeof(NotEnoughMoneyPopup), "u:CloseButton",
                "t:BgLeft/BalanceAmount", "t:BgRight/BalanceAmount", "u:ReduceRateButton", "t:Timer/Text", "l:Timer/Bg", "l:PopupBg");
            Add(noMoney, "QuickBuyItem", QuickBuy);
            RegisterPopup("NotEnoughMoneyPopup", noMoney);

            RegisterPopup("BigWinPopup", Add(null, "BigWinPopup", typeof(BigWinPopup), "s:big_win"));
            RegisterPopup("FreeSpinsPopup", Add(null, "FreeSpinsPopup", typeof(FreeSpinsPopup), "s:Numbers/Number0", "s:Numbers/Number1"));
            // No class of its own in the game: it takes BonusGameWinPopup, which shows the won amount and closes on its button.
            RegisterPopup("FreespinsEndWinPopup", Add(null, "FreespinsEndWinPopup", typeof(BonusGameWinPopup), "t:WonAmount",
                "u:PopupActionButton"));

            GameObject leaders = Add(null, "GameLeadersPopup", typeof(GameLeadersPopup));
            for (int i = 1; i <= 3; i++)
                Add(leaders, "Place_" + i, typeof(GameLeaderTopRatingItem), "r:UserAvatar", "t:Ribbon/UserName", "t:LevelField");
            list = Add(leaders, "ScrollableContainerH", [typeof(BoxCollider), typeof(ScrollItemsContainerH), .. Masks]);
            Add(list, "ItemsContainer/Item", typeof(GameLeaderRatingItem), "r:UserAvatar", "t:UserName", "t:LevelField",
                "t:PlaceField", "r:OverAvatar");
            RegisterPopup("GameLeadersPopup", leaders);

            GameObject missions = Add(null, "MissionLeadersPopup", typeof(MissionLeadersPopup));
            for (int i = 1; i <= 3; i++)
                Add(missions, "Place_" + i, typeof(MissionLeaderTopRatingItem), "r:UserAvatar", "t:Ribbon/UserName", "t:StarsField");
            list = Add(missions, "ScrollableContainerH", [typeof(BoxCollider), typeof(ScrollItemsContainerH), .. Masks]);
            Add(list, "ItemsContainer/Item", typeof(MissionLeaderRatingItem), "r:UserAvatar", "t:UserName", "t:StarsField",
                "t:PlaceField", "r:OverAvatar");
            RegisterPopup("MissionLeadersPopup", missions);

            GameObject menu = Add(null, "PaymentMenuPopup", typeof(PaymentMenuPopup), "u:CloseButton", "n:Title/ArtPromoLeft",
                "n:Title/ArtPromoRight", "n:Title/TextTitle", "t:Timer/Text");
            Add(menu, "QuickBuyItem", QuickBuy);
            RegisterPopup("PaymentMenuPopup", menu);

            RegisterPopup("BonusGameWinPopup", Add(null, "BonusGameWinPopup", typeof(BonusGameWinPopup), "t:WonAmount",
                "u:PopupActionButton"));
            RegisterPopup("NeedSocialLoginPopup", Add(null, "NeedSocialLoginPopup", [typeof(NeedSocialLoginPopup), .. LoginButtons]));
            RegisterPopup("SlotUnlockedPopup", Add(null, "SlotUnlockedPopup", typeof(SlotUnlockedPopup), "u:CloseButton",
                "u:PlayButton", "t:PlayButton/Title", "i:IconSprite"));
            // The rows are found by the icon ids of the blank slot art (Scenes.SlotBundle): the paying icons on page 0, the
            // bonus and scatter icons on page 1.
            GameObject paytable = Add(null, "PaytablePopup", typeof(PaytablePopup), "u:CloseButton", "u:NextPageButton",
                "u:PrevPageButton", "n:Page_0", "n:Page_1", "t:Page_2/GameObject/CombinationPrefab/LineNumber", "n:Page_2/CellOff",
                "n:Page_2/CellOn");
            for (int icon = 0; icon <= 8; icon++)
                Add(paytable, "Page_0/IconPayment_" + icon, "s:IconSprite", "t:Payment_0/AmountField", "t:Payment_0/ValueField");
            foreach (int icon in new[] { 100, 110 })
                Add(paytable, "Page_1/Content", "s:Icon_" + icon, "t:Payment_" + icon + "/AmountField", "t:Payment_" + icon + "/ValueField");
            RegisterPopup("PaytablePopup", paytable);
            RegisterPopup("LogOutPopup", Add(null, "LogOutPopup", typeof(LogOutPopup), "u:CloseButton", "u:Cancel",
                "u:LogOutButtons/LoginButtonFB", "u:LogOutButtons/LoginButtonOK"));
            RegisterPopup("RateUsPopup", Add(null, "RateUsPopup", typeof(RateUsPopup), "u:CloseButton", "u:LaterButton", "u:RateButton"));

            GameObject invite = Add(null, "InviteFriendsPopup", typeof(InviteFriendsPopup), "n:NoMoreFriends", "u:InviteAllButton",
                "u:OkButton");
            list = Add(invite, "ScrollableContainerV", [typeof(BoxCollider), typeof(ScrollItemsContainerV), .. Masks]);
            list.transform.Find("MaxMaskObject").localPosition = MaxMaskUp;
            Add(list, "ItemsContainer/Item", typeof(InviteScrollItem), "t:UserName", "u:ItemButton", "r:Avatar/UserAvatar", "r:ItemBg");
            RegisterPopup("InviteFriendsPopup", invite);

            RegisterPopup("NeedUpdateVersionPopup", Add(null, "NeedUpdateVersionPopup", typeof(NeedUpdateVersionPopup), "u:UpdateButton"));
            RegisterPopup("BetterUpdateVersionPopup", Add(null, "BetterUpdateVersionPopup", typeof(BetterUpdateVersionPopup),
                "u:UpdateButton", "u:LaterButton", "o:DontShowTick/TickUI", "t:DontShowTick/DontShowAgainText"));
            RegisterPopup("BeforeAppConnectPopup", Add(null, "BeforeAppConnectPopup", [typeof(BeforeAppConnectPopup), .. LoginButtons,
                "o:DontShowTick/TickUI"]));

            GameObject promo = Add(null, "PaymentPromoPopup", typeof(PaymentPromoPopup), "u:CloseButton", "u:ViewMoreButton",
                "t:Timer/Text", "l:PopupBg");
            Add(promo, "QuickBuyItem", QuickBuy);
            RegisterPopup("PaymentPromoPopup", promo);

            RegisterOffers();
            RegisterRisk();
        }

        // The personal offers (OfferPopupCreator) and the random package's opened box.
        static void RegisterOffers()
        {
            RegisterPopup("offers/OfferBoxInvite", Add(null, "OfferBoxInvite", typeof(OfferBoxInvitePopup), "u:CloseButton",
                "u:Offer1/BuyButton", "t:Offer1/BuyButton/_0_title", "t:Offer1/PromoLabel/PromoDiscount/discountValue",
                "t:Offer1/TimerObject/textTimeLeftValue"));
            RegisterPopup("offers/OfferBoxOpened", Add(null, "OfferBoxOpened", typeof(OfferBoxOpenedPopup), "u:Offer1/CollectButton",
                "c:Offer1/Texts/textCoinsAmountValue"));
            RegisterPopup("offers/OfferSingle", Add(null, "OfferSingle", typeof(OfferSinglePopup), "u:CloseButton", "u:Offer1/BuyButton",
                "t:Offer1/Texts/textPrice", "t:Offer1/Texts/textResultAmount", "t:Offer1/PromoLabel/PromoDiscount/discountValue"));
            RegisterPopup("offers/OfferFlash", Add(null, "OfferFlash", typeof(OfferFlashSalePopup), "u:CloseButton", "u:Offer1/BuyButton",
                "t:Offer1/Texts/textPrice", "t:Offer1/Texts/textResultAmount", "T:Offer1/Texts/textBaseAmount",
                "l:Offer1/Static/CrossTextLine", "t:Offer1/PromoLabel/PromoDiscount/discountValue", "t:Offer1/Texts/textTimer",
                "n:Offer1/Static/TimerBackUp/TimerSectors/Sector0/SectorGlow",
                "s:Offer1/Static/TimerBackUp/TimerSectors/Sector0/SectorSprite"));
            RegisterPopup("offers/OfferX5", Add(null, "OfferX5", typeof(OfferX5Popup), "u:CloseButton", "u:Offer1/BuyButton",
                "t:Offer1/BuyButton/_0_title", "t:Offer1/Texts/textResultAmount", "T:Offer1/Texts/textBaseAmount",
                "l:Offer1/Static/CrossTextLine"));
            GameObject choice = Add(null, "OfferChoice_1_of_3", typeof(OfferUserChoicePopup), "u:CloseButton");
            for (int i = 0; i < 3; i++)
                Add(choice, "Offer" + i, "s:Static/coins", "T:Texts/textBaseAmount", "l:Texts/CrossTextLine", "t:Texts/textResultAmount",
                    "t:Texts/textPrice", "t:PromoLabel/PromoDiscount/discountValue", "u:BuyButton");
            RegisterPopup("offers/OfferChoice_1_of_3", choice);
        }

        // The risk (double-up) screen SlotMachineScript opens, and the card prefab its CardPrefab points at (an
        // asset without a path).
        static void RegisterRisk()
        {
            GameObject card = Add(null, "CardView", typeof(tk2dSprite), typeof(Renderer), typeof(tk2dSpriteCollection), typeof(CardView),
                "n:back");
            // The editor would save these fields in the card prefab. Here they are set by hand
            // while the root is still inactive, before Asset makes it active.
            CardView view = card.GetComponent<CardView>();
            view.card = card.GetComponent<tk2dSprite>();
            view.SmallCardSpriteCollection = card.GetComponent<tk2dSpriteCollection>();
            Asset(null, card);

            GameObject risk = Add(null, "RiskGameView", typeof(RiskGameView), "b:ui/downText/plashka/collectButton",
                "b:ui/plashkaLeft/RedColorGambleButton", "b:ui/plashkaLeft/BlackColorGambleButton",
                "b:ui/plashkaRight/ClubsColorGambleButton", "b:ui/plashkaRight/SpadesColorGambleButton",
                "b:ui/plashkaRight/HeartsColorGambleButton", "b:ui/plashkaRight/DiamondColorGambleButton",
                "t:ui/downText/plashka/balanceTextHolder/balanceText", "t:ui/plashkaLeft/textBack/reward",
                "t:ui/plashkaRight/textBack/reward", "s:cardHolder/card", "s:SmallCardExample");
            for (int i = 0; i < 5; i++)
                Node(risk, "history/historyCardHolder" + i);
            risk.GetComponent<RiskGameView>().CardPrefab = view;
            Asset("risk/RiskGameView", risk);
        }

        // The object at path under parent (a new root when parent is null) with its parts: each Type a component of
        // its own, each "k:child/path" a child of kind k: u button, b up/down button, o toggle button, t text, T text
        // with its renderer, c scaling text, s sprite, S sprite with its renderer, l sliced sprite, i sprite renderer,
        // r renderer, k UI mask, n plain.
        static GameObject Add(GameObject parent, string path, params object[] parts)
        {
            GameObject go = Node(parent, path);
            foreach (object part in parts)
            {
                if (part is Type type)
                {
                    go.AddComponent(type);
                    continue;
                }
                string node = (string)part;
                Node(go, node.Substring(2), node[0] switch
                {
                    'u' => new[] { typeof(BoxCollider), typeof(tk2dUIItem) },
                    'b' => new[] { typeof(BoxCollider), typeof(tk2dUIItem), typeof(tk2dUIUpDownButton) },
                    'o' => new[] { typeof(BoxCollider), typeof(tk2dUIItem), typeof(tk2dUIToggleButton) },
                    't' => new[] { typeof(tk2dTextMesh) },
                    'T' => new[] { typeof(tk2dTextMesh), typeof(Renderer) },
                    'c' => new[] { typeof(tk2dTextMesh), typeof(Renderer), typeof(ScalingTextMesh) },
                    's' => new[] { typeof(tk2dSprite) },
                    'S' => new[] { typeof(tk2dSprite), typeof(Renderer) },
                    'l' => new[] { typeof(tk2dSlicedSprite) },
                    'i' => new[] { typeof(SpriteRenderer) },
                    'r' => new[] { typeof(Renderer) },
                    'k' => new[] { typeof(Renderer), typeof(tk2dUIMask) },
                    _ => Type.EmptyTypes,
                });
            }
            return go;
        }
    }
}
