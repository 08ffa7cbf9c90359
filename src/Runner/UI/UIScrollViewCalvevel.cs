using System;
using Runner.Music;
using Runner.UI;
using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// The character or bike carousel: its child ScrollElements, in skin-index order, laid out in a
    /// row with the current one in the middle. Tapping an element makes it the current one.
    /// </summary>
    public class UIScrollViewCalvevel : MonoBehaviour
    {
        /// <summary>
        /// Distance between neighbouring elements.
        /// </summary>
        public float elementSpacing = 400f;

        [HideInInspector]
        public int currentObjectIndex;

        public event Action onElementChange;

        private ScrollElement[] elements;
        private MonoBehaviour ownerView;
        private UICarosel carosel;

        /// <summary>
        /// ownerView is the CharactersView or BikesView the carousel belongs to; index is the skin to
        /// start on.
        /// </summary>
        public void InitScroll(MonoBehaviour ownerView, int index)
        {
            this.ownerView = ownerView;
            carosel = ownerView.GetComponentInChildren<UICarosel>(true);
            elements = GetComponentsInChildren<ScrollElement>(true);
            foreach (ScrollElement element in elements)
            {
                element.Init();
            }
            currentObjectIndex = index;
            UpdateElements();
        }

        public void EnableScroll()
        {
            foreach (ScrollElement element in elements)
            {
                UIEventListener.Get(element.mGameObject).onClick += OnElementClick;
            }
        }

        public void DisableScroll()
        {
            foreach (ScrollElement element in elements)
            {
                UIEventListener.Get(element.mGameObject).onClick -= OnElementClick;
            }
        }

        public ScrollElement GetCurrentScrollElement()
        {
            return elements[currentObjectIndex];
        }

        public ScrollElement GetScrollElementByIndex(int index)
        {
            return elements[index];
        }

        public string GetCurrentElementName()
        {
            return GetCurrentScrollElement().elementName;
        }

        /// <summary>
        /// Works out the price and currency of the current skin on the owner view (its FormPurchase),
        /// which also shows or hides the sale badge for it.
        /// </summary>
        public void UpdateCurrentPlayerCurrency()
        {
            CharactersView charactersView = ownerView as CharactersView;
            if (charactersView != null)
            {
                charactersView.FormPurchase();
            }
            else
            {
                ((BikesView)ownerView).FormPurchase();
            }
        }

        private void OnElementClick(GameObject sender)
        {
            if (!carosel.enabled)
            {
                return;
            }
            int index = Array.IndexOf(elements, sender.GetComponent<ScrollElement>());
            if (index == currentObjectIndex)
            {
                return;
            }
            SoundsManager.PlaySoundButtonClick();
            currentObjectIndex = index;
            UpdateElements();
            UpdateCurrentPlayerCurrency();
            if (onElementChange != null)
            {
                onElementChange();
            }
        }

        /// <summary>
        /// Puts the current element in the middle and its neighbours beside it; only the current one
        /// plays its idle animation.
        /// </summary>
        private void UpdateElements()
        {
            for (int i = 0; i < elements.Length; i++)
            {
                Vector3 position = elements[i].mTrans.localPosition;
                elements[i].mTrans.localPosition = new Vector3((i - currentObjectIndex) * elementSpacing, position.y, position.z);
                elements[i].UpdateAnimations(false, i == currentObjectIndex);
            }
        }
    }
}
