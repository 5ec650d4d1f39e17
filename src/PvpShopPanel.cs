/*
 * Fills the product layout from the product table and runs each purchase through a currency check,
 * a confirm box and a server request, collecting the objects the server returns. BeforeOpen
 * empties that collection and AfterClose hands a copy of it to PanleCloseCallback, so the callback
 * receives only what was bought during one opening of the panel.
 */
using System;
using System.Collections.Generic;
using Player;
using Pvp;
using SyreVik.Framework;
using SyreVik.Localization;
using SyreVik.UUI;
using UnityEngine.UI;

// The PvP shop: blocks, containers, role places and the shield; what is bought is handed to the editor on close.
public class PvpShopPanel : BaseUiPanel
{
    public PvpProductUI ProductUIPrefab;
    public LayoutGroup ProductLayoutGroup;

    public Action<List<PvpObjectData>> PanleCloseCallback;

    private readonly List<PvpObjectData> _newObjects = new List<PvpObjectData>();

    private PvpEditorManager _pvpEditorManager;

    public PvpEditorManager PvpEditorManager
    {
        get { return _pvpEditorManager ?? (_pvpEditorManager = GameManager.GetFramework<PvpEditorManager>()); }
    }

    public override void BeforeOpen()
    {
        _newObjects.Clear();
        Refresh();
    }

    public void Refresh()
    {
        List<PvpProductTableData> products = PvpProductTableData.DataSource.Datas;
        // The loop indexes products by each UI's position, so it relies on the returned list
        // holding no more entries than there are product rows.
        List<PvpProductUI> productUis = ProductLayoutGroup.gameObject.GetComponentsInChildren(ProductUIPrefab, products.Count);
        for (int i = 0; i < productUis.Count; i++)
        {
            productUis[i].Refresh(products[i]);
        }
    }

    public void OnBuyButtonClicked(PvpProductUI inProductUi)
    {
        UISound.Button();
        PvpProductTableData product = inProductUi.TableData;
        // The price is computed from the editor's current PvP data, and the Refresh after each
        // purchase redraws the products against that data.
        Currency price = product.GetPrice(PvpEditorManager.PvpData);
        if (GameManager.GetFramework<PlayerManager>().PlayerInfo.Currency < price)
        {
            MessageBox.ShowMessage(string.Empty, MilloLocalization.Localize("SHOP_CURRENCY_NOT_ENOUGH"));
            return;
        }

        MessageBox messageBox = MessageBox.Cache.Generator();
        messageBox.ShowConfirmMessage(string.Empty, WelviraLocalization.Localize("PVP_BUY_PRODUCT_CONFIRM"), price, inConfirm =>
        {
            if (!inConfirm)
            {
                return;
            }

            PvpEditorManager.RequestBuyObject(product.Id, (inResult, inResponse) =>
            {
                if (!inResult)
                {
                    return;
                }

                // A missing object or one of type None is not recorded, but the panel still
                // refreshes.
                if (inResponse.NewObject != null && inResponse.NewObject.Type != EPvpObjectType.None)
                {
                    _newObjects.Add(inResponse.NewObject);
                }
                Refresh();
            });
        });
    }

    public void OnCloseButtonClicked()
    {
        UISound.ButtonBack();
        ClosePanel();
    }

    public override void AfterClose()
    {
        if (PanleCloseCallback != null)
        {
            // A copy is passed, so the next BeforeOpen clearing _newObjects does not empty the
            // list the receiver keeps.
            PanleCloseCallback(new List<PvpObjectData>(_newObjects));
        }
    }
}
