using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Runner.ToggleBtn;
using Runner.UI;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The NGUI view prefabs of GameScene, built from the view classes: a GameObject named after the view with
    /// the view component and one child per widget field named after the field (Build), then, per prefab, the
    /// structure and inspector values the controllers rely on (which objects start hidden, which tweens play by
    /// themselves, what sits under what).
    /// </summary>
    public static partial class UiPrefabs
    {
        /// <summary>The UI's width in virtual pixels (UIRoot.activeHeight 720 on a 1280x720 screen); the
        /// controllers set the off-screen points of their slides from it again.</summary>
        const float Width = 1280f;

        public static void Fill(GUIManager gui)
        {
            gui.MainMenuPrefab = MainMenu();
            gui.GamePlayPrefab = GamePlay();
            gui.PausePrefab = Pause();
            gui.SaveMePrefab = SaveMe();
            gui.GameOverPrefab = GameOver();
            gui.NewRecordPrefab = NewRecord();
            gui.MissionsPrefab = Missions();
            gui.missionScrollItemPrefab = MissionRow();
            gui.DailyMissionsPrefab = DailyMissions();
            gui.FriendsPrefab = Friends();
            gui.friendScrollItemPrefab = FriendRow();
            gui.FacebookFriendsLogin = FacebookFriendsLogin();
            gui.SettingsPrefab = Settings();
            gui.MagicBoxPrefab = MagicBox();
            gui.MagicBoxPopUp = MagicBoxPopUp();
            gui.PopUpPrefab = View<PopUpView>(null).gameObject;
            gui.PopUpMissionDonePrefab = PopUpMissionDone();
            gui.NotEnoughMoneyPrefab = View<NotEnoughMoneyView>(v => Play(v.tw_alpha_bg, v.tw_alpha, v.tw_scale)).gameObject;
            gui.RateIt = View<RateItView>(v => Play(v.tw_alpha_bg, v.tw_alpha, v.tw_scale)).gameObject;
            gui.SavePopUp = View<SaveUpView>(v =>
            {
                Play(v.tw_alpha, v.tw_scale);
                v.labelMessage.text = "Progress saved on another device was found. Load it?";
            }).gameObject;
            gui.FacebookPopUp = FacebookPopUp();
            gui.UpdateInfoPopUp = View<UpdateInfoPopUpView>(v => Play(v.alpha_bg, v.alpha, v.scale)).gameObject;
            gui.SalePopUp = SalePopUp();
            gui.InvitePopUp = View<InvitePopUpView>(v => Play(v.tw_alpha_bg, v.tw_alpha, v.tw_scale)).gameObject;
            gui.FullScreenFlash = FullScreenFlash();
            gui.LoadingScreen = Engine.Prefab(() =>
            {
                GameObject go = new GameObject("LoadingScreen");
                go.AddComponent<UISprite>();
                go.AddComponent<LoadScreenLogic>();
                return go;
            });
            CoinFlash coinFlash = View<CoinFlash>(v => Play(v.FirstTween, v.SecondTween, v.ThirdTween));
            gui.CoinFlash = coinFlash.gameObject;
            gui.SwitchForCoinFlash = coinFlash;
            gui.ShopMain = ShopMain();
            gui.Coin = Coins();
            gui.Wrenches = Wrenches();
            gui.Boosters = Boosters();
            gui.Characters = Characters();
            gui.Bikes = Bikes();
            gui.Upgrades = Upgrades();
            gui.Deal = Deals();
        }

        /// <summary>BonusManager.ScreenBoostList: the two quick boosts offered at the start of a run, [0] on the
        /// right and [1] on the left.</summary>
        public static BaseForBoostItems[] BoostItems()
        {
            return new[]
            {
                BoostItem<AdditionalPointsBoostItem>(Bonus.TypeOfBonus.AdditionalScore),
                BoostItem<DoubleCoinBoostItem>(Bonus.TypeOfBonus.DoubleCoin),
            };
        }

        static BaseForBoostItems BoostItem<T>(Bonus.TypeOfBonus type) where T : BaseForBoostItems
        {
            T item = View<T>(null);
            item.gameObject.name = type.ToString();
            item.bonusType = type;
            item.sideOffset = 200f;
            return item;
        }

        // ---- the generic part ----

        /// <summary>A prefab: a GameObject named after T with T and its widgets (but the skipped fields, which
        /// setup fills), then setup.</summary>
        static T View<T>(Action<T> setup, params string[] skip) where T : Component
        {
            T view = null;
            Engine.Prefab(() =>
            {
                view = new GameObject(typeof(T).Name).AddComponent<T>();
                Build(view, skip);
                if (setup != null)
                {
                    setup(view);
                }
                return view.gameObject;
            });
            return view;
        }

        /// <summary>The serialized fields the inspector shows: public or [SerializeField], not [HideInInspector],
        /// from the class and its bases.</summary>
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(HideInInspector), false))
                    {
                        yield return f;
                    }
                }
            }
        }

        /// <summary>Gives every empty GameObject or component field of the owner a child named after the field:
        /// an empty object, or one with a component of the field's type (a button with its collider, a tween
        /// that waits to be played, a game component with its own widgets).</summary>
        static void Build(Component owner, params string[] skip)
        {
            foreach (FieldInfo f in Fields(owner.GetType()))
            {
                if (skip.Contains(f.Name) || f.GetValue(owner) as UnityEngine.Object != null)
                {
                    continue;
                }
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(owner, Child(owner, f.Name));
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    f.SetValue(owner, Widget(owner, f.Name, f.FieldType));
                }
            }
        }

        /// <summary>A button of the base class is a UIButton, as NGUI's buttons are.</summary>
        static Component Widget(Component parent, string name, Type type)
        {
            return Setup(Child(parent, name).AddComponent(type == typeof(UIButtonColor) ? typeof(UIButton) : type));
        }

        /// <summary>What a widget of each kind needs: a button or a slider a collider, a tween its stopped start,
        /// a toggle its "off" face hidden, a game component its own widgets.</summary>
        static T Setup<T>(T c) where T : Component
        {
            if (c is UIButtonColor || c is UIToggleStateBtn || c is UISlider)
            {
                c.gameObject.AddComponent<BoxCollider>();
            }
            if (c is UITweener)
            {
                Tween((UITweener)(Component)c);
            }
            if (c.GetType().Assembly == typeof(GUIManager).Assembly)
            {
                Build(c);
            }
            if (c is UIToggleStateBtn)
            {
                ((UIToggleStateBtn)(Component)c).stateDisabled.SetActive(false);
            }
            if (c is FriendListView)
            {
                // The log-in prompt is centred on the clip region of the grid's parent panel.
                c.gameObject.AddComponent<UIPanel>();
            }
            return c;
        }

        /// <summary>A stopped tween (NGUI plays an enabled one on start) of 0.3 s; alphas fade in, scales grow
        /// in.</summary>
        static T Tween<T>(T tween) where T : UITweener
        {
            tween.enabled = false;
            tween.duration = 0.3f;
            TweenAlpha alpha = tween as TweenAlpha;
            if (alpha != null)
            {
                alpha.from = 0f;
                alpha.to = 1f;
            }
            TweenScale scale = tween as TweenScale;
            if (scale != null)
            {
                scale.from = new Vector3(0.8f, 0.8f, 1f);
            }
            return tween;
        }

        /// <summary>A child with a game component whose widgets are built but for the skipped fields.</summary>
        static T Item<T>(Component parent, string name, params string[] skip) where T : Component
        {
            T item = Child(parent, name).AddComponent<T>();
            Build(item, skip);
            return item;
        }

        /// <summary>Sets a field the inspector shows, private ones included.</summary>
        static void Set(object owner, string field, object value)
        {
            Fields(owner.GetType()).First(f => f.Name == field).SetValue(owner, value);
        }

        static T Get<T>(object owner, string field)
        {
            return (T)Fields(owner.GetType()).First(f => f.Name == field).GetValue(owner);
        }

        static GameObject Child(Component parent, string name)
        {
            return Child(parent.gameObject, name);
        }

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>Moves the objects under the parent.</summary>
        static void Under(Component parent, params Component[] children)
        {
            foreach (Component c in children)
            {
                c.transform.SetParent(parent.transform, false);
            }
        }

        static void Under(GameObject parent, params Component[] children)
        {
            Under(parent.transform, children);
        }

        static void Under(GameObject parent, params GameObject[] children)
        {
            foreach (GameObject go in children)
            {
                go.transform.SetParent(parent.transform, false);
            }
        }

        static void Hide(params Component[] widgets)
        {
            foreach (Component c in widgets)
            {
                c.gameObject.SetActive(false);
            }
        }

        static void Hide(params GameObject[] objects)
        {
            foreach (GameObject go in objects)
            {
                go.SetActive(false);
            }
        }

        /// <summary>Tweens that play by themselves when the view is shown.</summary>
        static void Play(params UITweener[] tweens)
        {
            foreach (UITweener tween in tweens)
            {
                tween.enabled = true;
            }
        }

        static TweenPosition Slide(TweenPosition tween, Vector3 from, Vector3 to)
        {
            tween.from = from;
            tween.to = to;
            return tween;
        }

        /// <summary>The panel of a shop screen: its slide-in ([0], from the right) and slide-out ([1], to the
        /// right, or to the left for the shop menu) at height y; the controllers set the off-screen points.</summary>
        static void Slides(GameObject panel, float y, float outX)
        {
            Slide(Tween(panel.AddComponent<TweenPosition>()), new Vector3(Width, y, 0f), new Vector3(0f, y, 0f));
            Slide(Tween(panel.AddComponent<TweenPosition>()), new Vector3(0f, y, 0f), new Vector3(outX, y, 0f));
        }

        /// <summary>A fixed caption on the object.</summary>
        static void Caption(GameObject go, string text)
        {
            go.AddComponent<UILabel>().text = text;
        }

        /// <summary>The screen flash of a revive or a retry: a face that fades out at once.</summary>
        static GameObject FullScreenFlash()
        {
            return Engine.Prefab(() =>
            {
                GameObject go = new GameObject("FullScreenFlash");
                go.AddComponent<UISprite>();
                TweenAlpha fade = Tween(go.AddComponent<TweenAlpha>());
                fade.from = 1f;
                fade.to = 0f;
                Play(fade);
                return go;
            });
        }
    }
}
