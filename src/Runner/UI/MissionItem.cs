/*
 * Shows one mission as a row. Init reads the mission's skip price, completion state and
 * description into the labels, and SetMissionComplete swaps the buy button for the done sprite and
 * toggles extra objects. SetFilled switches the row background and recolours a marker character in
 * the description. MenuState reports whether every listed item has ItemState set.
 */
using System.Collections.Generic;
using System.Linq;
using Runner.Missions;
using UnityEngine;
using Runner.Music;

namespace Runner.UI
{
    public class MissionItem : MonoBehaviour
    {
        public UILabel labelDescription;
        public UILabel labelPrice;
        public UISprite spriteDone;
        public UIButton btnBuy;
        public GameObject background;
        public List<GameObject> objectsToHide;

        /// <summary>
        /// Read by MenuState.State, which is true only while this is true on every listed item.
        /// </summary>
        public bool ItemState = true;

        public void Init(Mission mission)
        {
            m_Mission = mission;
            Price = m_Mission.GetCurrentMissionSkipPrice().ToString();
            SetMissionComplete(m_Mission.GetMissionCompleteState());
            Description = m_Mission.GetMissionDescriptionWithLeft();

        }

        public Mission GetMission()
        {
            return m_Mission;
        }

        public void SetMissionComplete(bool isComplete)
        {
            if (!isComplete)
            {
                btnBuy.gameObject.SetActive(true);
                spriteDone.gameObject.SetActive(false);
                SetActiveHiddenObject(true);
            }
            else
            {
                // The completion sound is skipped while the game is paused; the button and sprites
                // still switch.
                if (GameManager.gameState != GameManager.GameStateEnum.OnPause)
                {
                    SoundsManager.PlaySoundMissionDone();
                }
                btnBuy.gameObject.SetActive(false);
                spriteDone.gameObject.SetActive(true);
                SetActiveHiddenObject(false);
            }
        }

        public string Description
        {
            get { return labelDescription.text; }
            set { this.labelDescription.text = value;}
        }

        public string Price
        {
            get { return labelPrice.text; }
            set { this.labelPrice.text = value;}
        }

        private Mission m_Mission;

        public void SetFilled(bool isFilled)
        {
            // The first backtick in the description is the character recoloured; with no backtick,
            // only the background changes.
            var indexAttentionMark = Description.IndexOf('`');
            if (!isFilled)
            {
                background.SetActive(true);
                WrapCharInColor(indexAttentionMark ,"[caeaea]");
            }
            else
            {
                background.SetActive(false);
                WrapCharInColor(indexAttentionMark ,"[e9f6f6]");
            }
        }

        /// <summary>
        /// Inserts the 8-character colour tag before the character and NGUI's [-] end tag after it;
        /// pos + 9 is the tag length plus the character. For Run`5 and pos 3 the result is
        /// Run[caeaea]`[-]5.
        /// </summary>
        private void WrapCharInColor(int pos, string color)
        {
            if (pos == -1)
            {
                return;
            }
            Description = Description.Insert(pos, color);
            Description = Description.Insert(pos + 9, "[-]");
        }

        /// <summary>
        /// The objects are shown while the mission is unfinished and hidden once it is complete.
        /// </summary>
        public virtual void SetActiveHiddenObject(bool isActive)
        {
            foreach (GameObject gmO in this.objectsToHide)
            {
                gmO.SetActive(isActive);
            }
        }
    }

    public static class MenuState
    {
        private static bool _State = true;

        public static List<MissionItem> missionItemList;

        public static bool State
        {
            get
            {
                // All returns true for an empty list, and missionItemList must be assigned before
                // State is read.
                return missionItemList.All(a => a.ItemState);
            }
        }
    }
}
