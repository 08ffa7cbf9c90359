using System;
using UnityEngine;

namespace Runner.PersonController
{
	/// <summary>
	/// Shows the rider and bike skins the player has chosen and hands their animators to the
	/// animation controller. Skin counts come from the shop's price lists, the chosen skins from
	/// PlayerState; model i belongs to price-list entry i.
	/// </summary>
	public class PlayerModelController : MonoBehaviour
	{
		[Serializable]
		public class BikeModel
		{
			public GameObject model;
			public Animator animator;
			public Animator pedalAnimator;
			public GameObject leftPedal;
			public GameObject rightPedal;
			public GameObject axisPedal;
			public BikeIK ikPoints;
		}

		public static PlayerModelController sharedInstance;

		/// <summary>
		/// One rider per player skin, each with its Animator on the same object.
		/// </summary>
		public GameObject[] playerModels;
		public BikeModel[] bikeModels;
		public GameObject mail;
		public BikeShield bikeShield;

		[HideInInspector]
		public bool blinkIsActive;

		PlayerAnimationController animationController;
		int playerSkin;
		int bikeSkin;
		bool isShieldActive;

		void Awake()
		{
			sharedInstance = this;
			animationController = GetComponentInChildren<PlayerAnimationController>();
		}

		void Start()
		{
			UpdateModel();
		}

		public static int GetPlayerSkinCount()
		{
			return Settings.settings.coinsPurchaseSettings.Players.Count;
		}

		public static int GetBikeSkinCount()
		{
			return Settings.settings.coinsPurchaseSettings.Bikes.Count;
		}

		/// <summary>
		/// The skin index of the named character, -1 if the price list has no such name.
		/// </summary>
		public static int GetPlayerIndexByName(string name)
		{
			return Settings.settings.coinsPurchaseSettings.Players.FindIndex(x => x.Name == name);
		}

		/// <summary>
		/// Shows the chosen skins and puts the rider back in the start-scene pose beside the bike.
		/// </summary>
		public static void UpdateModelWithPlaying()
		{
			sharedInstance.UpdateModel();
			sharedInstance.animationController.PlayMainMenuAnimation();
		}

		/// <summary>
		/// Shows the chosen skins and leaves the animations as they are.
		/// </summary>
		public static void UpdateModelWithoutPlaying()
		{
			sharedInstance.UpdateModel();
		}

		void UpdateModel()
		{
			playerSkin = DataManager.playerState.CurrentPlayerSkin;
			bikeSkin = DataManager.playerState.CurrentBikeSkin;

			for (int i = 0; i < playerModels.Length; i++)
			{
				playerModels[i].SetActive(i == playerSkin);
			}
			for (int i = 0; i < bikeModels.Length; i++)
			{
				bikeModels[i].model.SetActive(i == bikeSkin && !isShieldActive);
			}
			bikeShield.gameObject.SetActive(isShieldActive);

			BikeModel bike = bikeModels[bikeSkin];
			animationController.SetPlayerAnimationComponent(playerModels[playerSkin].GetComponent<Animator>());
			animationController.SetBikeAnimationComponent(isShieldActive ? bikeShield.animator : bike.animator);
			animationController.SetPedaliAnimator(bike.pedalAnimator, bike.leftPedal, bike.rightPedal, bike.axisPedal);
			animationController.SetMailGameObject(mail);
			IKFocus.BikeIKPoints = isShieldActive ? bikeShield.ikPoints : bike.ikPoints;
		}

		/// <summary>
		/// Swaps the bike for the shielded moto and back. Asking for the state it is already in
		/// changes nothing.
		/// </summary>
		public void SetShieldActiveState(bool isActive)
		{
			if (isShieldActive == isActive)
			{
				return;
			}
			isShieldActive = isActive;
			blinkIsActive = false;

			BikeModel bike = bikeModels[bikeSkin];
			bike.model.SetActive(!isActive);
			bikeShield.gameObject.SetActive(isActive);
			IKFocus.BikeIKPoints = isActive ? bikeShield.ikPoints : bike.ikPoints;
			animationController.SwitchBikeAndShieldBikeComponent(isActive, isActive ? bikeShield.animator : bike.animator);
		}
	}
}
