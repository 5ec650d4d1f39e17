/*
 * A two-page shop. ShowPage switches between the menu and the products page. For the products page
 * it asks the server for _shopType's products and fills the grid. _productMap links each shown
 * ItemUI to its PlayerProduct so a click can find the product, and _selectedProduct carries that
 * product from the ItemAttribPanel confirmation to the buy request. Buying and manual refresh both
 * rebuild the grid from the ShopProductInfo the server returns. Back goes from products to the
 * menu, and closes the panel from the menu.
 */
using System.Collections.Generic;
using Item;
using SyreVik.Framework;
using SyreVik.UUI;
using UnityEngine;
using UnityEngine.UI;

namespace Shop
{
    // 商店：選單頁(各商店、買銅板、買體力)與商品頁(查詢、購買、手動刷新)
    public class MineShopPanel : BaseUiPanel
    {
        public const string Name = "UIPrefabs/Shop/MineShopPanel";

        public enum EPage
        {
            Menu,
            Products,
        }

        public GameObject MenuPage;
        public GameObject ProductsPage;
        public ItemUI ItemUIPrefab;
        public GridLayoutGroup ProductContainer;

        private EPage _page;
        private EShopType _shopType;
        private PlayerProduct _selectedProduct;
        private readonly Dictionary<ItemUI, PlayerProduct> _productMap = new Dictionary<ItemUI, PlayerProduct>();

        void Awake()
        {
            // The template entry stays hidden, so it is never shown as a product.
            ItemUIPrefab.gameObject.SetActive(false);
        }

        // inData: 商品頁的商店類型(EShopType)
        public void ShowPage(EPage inPage, object inData)
        {
            _page = inPage;
            MenuPage.SetActive(inPage == EPage.Menu);
            ProductsPage.SetActive(inPage == EPage.Products);
            if (inPage != EPage.Products)
            {
                return;
            }

            // inData is read only for the products page. The menu passes null, which is never
            // cast.
            _shopType = (EShopType)inData;
            GameManager.GetFramework<ItemManager>().RequestQueryShopProducts(_shopType, (inResult, inResponse) =>
            {
                if (inResult)
                {
                    // On failure the previous grid stays as it was.
                    RefreshProducts(inResponse.Info);
                }
            });
        }

        void RefreshProducts(ShopProductInfo inInfo)
        {
            // Cleared so entries for ItemUIs from the previous product list do not linger. Each
            // shown ItemUI is added back in the loop.
            _productMap.Clear();
            List<PlayerProduct> products = inInfo.Products;
            List<ItemUI> itemUIs = ProductContainer.gameObject.GetComponentsInChildren<ItemUI>(ItemUIPrefab, products.Count);
            for (int i = 0; i < itemUIs.Count; i++)
            {
                ProductTableData productData = ProductTableData.GetTableData(products[i].ProductId);
                ItemUI itemUi = itemUIs[i];
                itemUi.name = "ProductUI_" + products[i].ProductId;
                itemUi.Data = new ItemData(productData.ItemId, productData.Count);
                itemUi.OnButtonClickCb = OnProductClicked;
                // The flags combine so the entry shows both the item name and the count.
                itemUi.Refresh((int)(ItemUI.UiStyle.ShowName | ItemUI.UiStyle.ShowCount));
                _productMap[itemUi] = products[i];
            }
        }

        public void OnShopButtonClicked(int inShopTypeId)
        {
            UISound.Button();
            // The int from the UI event selects the shop type.
            ShowPage(EPage.Products, (EShopType)inShopTypeId);
        }

        public void OnBuyCoinClicked()
        {
            UISound.Button();
            GameManager.GetFramework<ItemManager>().RequestBuyCoin(null);
        }

        public void OnBuyEnergyClicked()
        {
            UISound.Button();
            GameManager.GetFramework<ItemManager>().RequestBuyEnergy(null);
        }

        // 商品：確認購買
        public void OnProductClicked(ItemUI inItemUi)
        {
            UISound.Button();
            // Every clickable ItemUI was registered here by RefreshProducts.
            _selectedProduct = _productMap[inItemUi];
            // A sold-out product is only logged and opens no confirmation.
            if (_selectedProduct.SoldOut)
            {
                Debug.Log("Product " + _selectedProduct.ProductId + " is sold out.");
                return;
            }

            ProductTableData productData = ProductTableData.GetTableData(_selectedProduct.ProductId);
            ItemAttribPanel attrib = CanvasControl.Instance.ShowPanel<ItemAttribPanel>("UIPrefabs/Item/ItemAttribPanel");
            attrib.OnButtonBuyConfirmClickedCb = OnBuyConfirmClicked;
            attrib.OnButtonCancelClickedCb = OnBuyCancelClicked;
            attrib.Refresh(ItemAttribPanel.EMode.BuyConfirm, productData.ItemData, productData);
        }

        void OnBuyConfirmClicked()
        {
            // The confirmation closes before the request, and the product saved in
            // OnProductClicked is bought from the current shop.
            CanvasControl.Instance.HidePanel<ItemAttribPanel>();
            GameManager.GetFramework<ItemManager>().RequestBuyShopProduct(_shopType, _selectedProduct, (inResult, inResponse) =>
            {
                if (inResult)
                {
                    RefreshProducts(inResponse.Info);
                }
            });
        }

        void OnBuyCancelClicked()
        {
            CanvasControl.Instance.HidePanel<ItemAttribPanel>();
        }

        public void OnRefreshButtonClicked()
        {
            UISound.Button();
            GameManager.GetFramework<ItemManager>().RequestManualRefreshProduct(_shopType, (inResult, inResponse) =>
            {
                if (inResult)
                {
                    RefreshProducts(inResponse.Info);
                }
            });
        }

        public void OnBackButtonClicked()
        {
            UISound.ButtonBack();
            // From the products page, Back returns to the menu instead of closing.
            if (_page == EPage.Products)
            {
                ShowPage(EPage.Menu, null);
                return;
            }
            ClosePanel();
        }
    }
}
