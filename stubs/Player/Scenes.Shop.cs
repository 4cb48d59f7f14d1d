// The main scene's data for lives, shop, gift, ads and settings (the host's part, standing in for
// what Unity's scene file holds): where the parts sit, the store buttons, the Inspector's wiring.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        /// <summary>Shop panels by IAPType and the products each one sells (ids as the store names them).</summary>
        private static readonly (IAPType panel, IAPType[] products)[] shopPanels =
        {
            (IAPType.All, new[] { IAPType.Lives, IAPType.InfiniteLife24h, IAPType.UnlimitedPass24h, IAPType.RemoveAds, IAPType.RemoveAdsPremium }),
            (IAPType.UnlimitedPass3h, new[] { IAPType.UnlimitedPass3h }),
            (IAPType.UnlimitedPass6h, new[] { IAPType.UnlimitedPass6h }),
            (IAPType.UnlimitedPass12h, new[] { IAPType.UnlimitedPass12h }),
        };

        static partial void ShopAndGiftLoaded()
        {
            var game = Object.FindObjectOfType<GameManager>();
            Transform canvas = game.transform.parent;
            var menu = (UIAnimation)Get(game, "mainMenu");
            var shop = (UIIAP)Get(game, "uiIAP");
            shop.GetComponent<UIAnimation>().navigation = UIAnimation.NavigationType.Popup;

            // The lives count down on their own object, so it stays active while a play hides the menu.
            ((UILive)Get(game, "uiLive")).transform.SetParent(canvas, false);

            var panels = new List<IAPPanel>();
            foreach (var (type, products) in shopPanels)
            {
                var panel = Child<IAPPanel>(shop.transform, "panel" + type);
                panel.type = type;
                foreach (IAPType product in products)
                {
                    var button = Child<Button>(panel.transform, "buy" + product);
                    var iap = button.gameObject.AddComponent<IAPButton>();
                    iap.productId = product.ToString().ToLowerInvariant();
                    button.gameObject.AddComponent<IAPButtonExtend>();
                    button.onClick.AddPersistentListener(game, "IAPClick", (int)product);
                    iap.onPurchaseComplete.AddPersistentListener(game, "IAPSuscess", (int)product);
                    iap.onPurchaseFailed.AddPersistentListener(game, "IAPFail", (int)product);
                }
                Set(panel, "scaleOnBeatTrans", panel.transform.Cast<Transform>().ToList());
                panels.Add(panel);
            }
            Set(shop, "panels", panels);
            var byAds = (ButtonIAP)Get(shop, "buttonLiveByAds");
            byAds.transform.SetParent(panels[0].transform, false);
            byAds.gameObject.AddComponent<Button>().onClick.AddPersistentListener(game, "ShowAdToGetLives");
            ((Text)Get(shop, "limitedTimeOfferTxt")).transform.SetParent(((GameObject)Get(shop, "limitedTime")).transform, false);
            ((Button)Get(shop, "limitedTimeButton")).transform.SetParent(menu.transform, false);
            Child<Text>(shop.transform, "title").gameObject.AddComponent<UILocalizedText>().Key = "base_Lives";

            ((Button)Get(Object.FindObjectOfType<UIMesBox>(), "watchAdsButton")).onClick.AddPersistentListener(game, "ShowAdToUnlockStage");
            Child<Button>(game.transform, "ResetData").onClick.AddPersistentListener(game, "ResetData");
            var unlockAll = Child<Toggle>(game.transform, "UnlockStages");
            unlockAll.isOn = false;
            unlockAll.onValueChanged.AddPersistentListener(game, "UnlockStages", unlockAll);

            // The gift's button sits on the menu; its popup holds the claim and x2 buttons.
            var gift = Object.FindObjectOfType<UIGift>();
            gift.transform.SetParent(menu.transform, false);
            var box = (GameObject)Get(gift, "giftGameObject");
            Nest(gift, (Component)Get(gift, "showButton"), n => n.StartsWith("showButton") && n != "showButton");
            Nest(gift, (Component)Get(gift, "clampButton"), n => n.StartsWith("clampButton") && n != "clampButton");
            Nest(gift, (Component)Get(gift, "x2Button"), n => n == "x2ButtonContent");
            Nest(gift, box.transform, n => n == "clampButton" || n == "x2Button" || n == "livesParticle");
            Nest(gift, ((GameObject)Get(gift, "giftGroup")).transform, n => n == "fadeImage" || n == "hideButton" || n == "closeButton" || n == "giftGameObject");
        }
    }
}
