/*
 * Product view that also shows the amount InAppHelper.GetValue returns for the product, after the
 * base has filled in the name, price and image.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;

using UnityEngine.Events;

using PG.Services.InApp;

namespace GameUI.Shop
{
    public class ShopCoinsUIView : BaseShopUIView
    {
        [SerializeField] private Text _labelCount = null;

        protected override void SetupVisual()
        {
            base.SetupVisual();

            _labelCount.text = InAppHelper.GetValue(_product).ToString();
        }
    }
}
