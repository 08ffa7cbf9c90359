using System;
using System.Collections.Generic;
using Runner.Missions;
using Runner.Music;
using UnityEngine;

namespace Runner.UI
{
    /// <summary>
    /// The active missions as rows (missionScrollItemPrefab / MissionItem) on the missions, pause
    /// and game-over screens. An unfinished mission can be skipped for coins.
    /// </summary>
    public class MissionListView : MonoBehaviour
    {
        public UIGrid uiGrid;

        private List<MissionItem> missionItemList = new List<MissionItem>();

        /// <summary>
        /// Raised when a row's mission was skipped or replaced, so the screen can refresh its
        /// counters.
        /// </summary>
        public event Action onChange;

        /// <summary>
        /// Builds one row per active mission; each screen calls it once, on its new view.
        /// </summary>
        public void Init()
        {
            List<Mission> missions = MissionManager.sharedInstance.GetActiveMissionList();
            for (int i = 0; i < missions.Count; i++)
            {
                MissionItem item = NGUITools.AddChild(uiGrid.gameObject, GUIManager.sharedInstance.missionScrollItemPrefab).GetComponent<MissionItem>();
                missionItemList.Add(item);
                FillItem(i, missions[i]);
            }
            uiGrid.Reposition();
        }

        /// <summary>
        /// Ends the missions completed since the rows were built; MissionManager puts each new
        /// mission in the slot of the one it replaces, and the row takes it over.
        /// </summary>
        public void Duplicate()
        {
            bool changed = false;
            for (int i = 0; i < missionItemList.Count; i++)
            {
                Mission mission = missionItemList[i].GetMission();
                if (mission.GetMissionCompleteState())
                {
                    FillItem(i, MissionManager.sharedInstance.EndMission(mission));
                    changed = true;
                }
            }
            if (changed && onChange != null)
            {
                onChange();
            }
        }

        public void EnableView()
        {
            foreach (MissionItem item in missionItemList)
            {
                UIEventListener.Get(item.btnBuy.gameObject).onClick += OnBtnBuyClick;
            }
        }

        public void DisableView()
        {
            foreach (MissionItem item in missionItemList)
            {
                UIEventListener.Get(item.btnBuy.gameObject).onClick -= OnBtnBuyClick;
            }
        }

        private void FillItem(int index, Mission mission)
        {
            missionItemList[index].Init(mission);
            // Every second row is drawn filled, as in the friends list.
            missionItemList[index].SetFilled(index % 2 != 0);
        }

        /// <summary>
        /// Pays the skip price in coins; when coins are short, CanDecrease offers to buy them and
        /// nothing is skipped.
        /// </summary>
        private void OnBtnBuyClick(GameObject sender)
        {
            SoundsManager.PlaySoundButtonClick();
            MissionItem item = NGUITools.FindInParents<MissionItem>(sender.transform);
            Mission mission = item.GetMission();
            WhatUserWant wish = new WhatUserWant(mission.GetCurrentMissionSkipPrice(), Bonus.TypeOfCurrency.COINS);
            if (!DataManager.playerState.CanDecrease(wish))
            {
                return;
            }
            DataManager.playerState.DecreaseCoinCountInShop(wish.Count);
            mission.OnMissionBuyed();
            MissionManager.CallEvent(MissionManager.EventBuyNMission);
            FillItem(missionItemList.IndexOf(item), mission);
            if (onChange != null)
            {
                onChange();
            }
        }
    }
}
