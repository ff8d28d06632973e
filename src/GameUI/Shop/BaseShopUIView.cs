/*
 * Shows one in-app product, matched by _inappID, and starts its purchase. OnEnable finds the
 * product in UM_InAppPurchaseManager.InAppProducts and fills in its name, price and image.
 * Subclasses extend SetupVisual to show extra fields. BtnPurchase does nothing until the client is
 * connected and the product was found.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;

using UnityEngine.Events;

using PG.Services;
using Advertise;

namespace GameUI.Shop
{
    public class BaseShopUIView : MonoBehaviour
    {
        [SerializeField] private Text _labelName = null;
        [SerializeField] private Text _labelPrice = null;
        [SerializeField] private Image _imageItem = null;

        /// <summary>
        /// Must equal some product's id; otherwise an error is logged, the labels stay unset and
        /// BtnPurchase returns early.
        /// </summary>
        [SerializeField] protected string _inappID = string.Empty;

        protected UM_InAppProduct _product;

        private void OnEnable()
        {
            InitProduct();
        }

        private void InitProduct()
        {
            _product = UM_InAppPurchaseManager.InAppProducts.Find((UM_InAppProduct prod) =>
            {
                return (prod.id == _inappID);
            });

            // SetupVisual is skipped when no product matches, so overrides can assume _product is
            // set.
            if (_product == null)
            {
                Debug.LogErrorFormat("Can't init shop view with id:{0}", _inappID);
                return;
            }

            SetupVisual();
        }

        protected virtual void SetupVisual()
        {
            _labelName.text = _product.DisplayName;
            _labelPrice.text = _product.LocalizedPrice;

            // Without a texture the image keeps whatever sprite it already had.
            if (_product.Texture != null)
            {
                _imageItem.sprite = _product.Texture.ToSprite();
            }
        }

        public void BtnPurchase()
        {
            if (!UM_InAppPurchaseManager.Client.IsConnected || _product == null)
            {
                return;
            }

            // Set before Purchase is called, so the flag is already in place when the purchase
            // flow starts.
            AdvertiseService.Instance.SetIgnoreADAfterPause(true);

            UM_InAppPurchaseManager.Client.Purchase(_product);
        }
    }
}
