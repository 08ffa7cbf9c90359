/*
 * A base shop entry that copies Title, Description and Price into their labels on Start, with
 * virtual setters and a BuyItem for subclasses to override; the base BuyItem does nothing.
 */
using UnityEngine;

namespace Runner.UI
{
    public class ShopItemBase : MonoBehaviour
    {
        public string Title;
        public string Description;
        public string Price;
        public UILabel labelTitle;
        public UILabel labelDescription;
        public UILabel labelPrice;
        public UIButtonColor btnBuy;


        public virtual void Awake()
        {

        }

        public virtual void Start()
        {
            labelTitle.text = Title;
            SetPrice();
            SetDescription();

        }

        public virtual void SetTitle(string title)
        {
            labelTitle.text = Title = title;
        }

        /// <summary>
        /// A non-empty argument is shown but not stored in Description, while an empty or null one
        /// shows the stored Description; nothing happens without a description label.
        /// </summary>
        public virtual void SetDescription(string description = "")
        {
            if (labelDescription != null && (!string.IsNullOrEmpty(description)))
            {
                labelDescription.text = description;
            }
            else if (labelDescription != null)
            {
                labelDescription.text = Description;
            }
        }

        /// <summary>
        /// Only an exact empty string shows the stored Price. Null does not equal string.Empty, so
        /// SetPrice(null) stores and shows null.
        /// </summary>
        public virtual void SetPrice(string price = "")
        {
            if (labelPrice != null)
            {
                if (price == string.Empty)
                {

                    labelPrice.text = Price;
                }
                else
                {
                    labelPrice.text = Price = price;
                }

            }

        }
        public virtual void BuyItem()
        {
        }
    }
}
