/*
 * Fills the buy dialog for one store button and handles the purchase. With enough gold it deducts
 * the price, marks the school item bought, reveals its art, fades the button, and sets
 * BoughtEverything once every store button's item is bought, then saves. Otherwise it shows how
 * much gold is missing.
 */
using DarkTonic.MasterAudio;
using I2.Loc;
using TMPro;
using UnityEngine;

/// <summary>
/// The school's buy dialog for one store item.
/// </summary>
public class formBuy : MonoBehaviour
{
    public TextMeshProUGUI labelName;
    public TextMeshProUGUI labelPrice;
    public TextMeshProUGUI labelNeedMoreCoins;
    public StoreButton Item;

    public void Show(StoreButton button, Vector3 position)
    {
        Item = button;
        labelName.text = LocalizationManager.GetTermTranslation(button.SchoolItem.ItemName + "_name");
        labelPrice.text = button.Price.ToString();
        // Hides any shortfall message left over from an earlier failed attempt.
        labelNeedMoreCoins.gameObject.SetActive(false);
        Dialogs.ShowDialog(GetComponent<Dialog>());
    }

    /// <summary>
    /// With enough gold the item is bought, shown and saved; otherwise the shortfall is shown.
    /// </summary>
    public void Buy()
    {
        PlayerSaveData save = Main.main.player.SaveData;
        if (save.Gold >= Item.Price)
        {
            save.Gold -= Item.Price;
            MasterAudio.PlaySound("sfx_use_coin");
            Item.SchoolItemSave.Bought = 0;
            Item.SchoolItem.ShowHide(Item.SchoolItemSave.Bought);
            Item.FadeOutButton();
            SchoolScreen.instance.HideMapButton = false;
            // TrueForAll is also true for an empty list, so with no store buttons the flag is set.
            if (StoreButtons.instance.StoreButtonsList.TrueForAll(b => b.SchoolItemSave.Bought >= 0))
            {
                save.BoughtEverything = true;
            }

            Main.main.Save();
            Close();
        }
        else
        {
            MasterAudio.PlaySound("sfx-needmorecoins");
            // The shortfall fills the translated text's placeholder; for example, price 50 with 30
            // gold shows 20.
            labelNeedMoreCoins.SetText(LocalizationManager.GetTermTranslation("needmorecoins"), Item.Price - save.Gold);
            labelNeedMoreCoins.gameObject.SetActive(true);
        }
    }

    public void Close()
    {
        Dialogs.CloseDialog(GetComponent<Dialog>());
    }
}
