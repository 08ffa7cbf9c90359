/*
 * Ends the tutorial when the obstacle collider reaches this trigger. It clears the tutorial flags
 * and the distance, refreshes any running daily mission, updates the gameplay view, grants the
 * start boost package and starts the first mission. Half a second later, the tutorial platform is
 * emptied and hidden, and the end of the tutorial is logged.
 */
using UnityEngine;
using static Stats;
using System.Collections.Generic;
using Runner.GameWorld;
using Runner.UI;
using Runner.PersonController;
using System.Collections;
using Runner.Missions;
using Runner.Missions.DailyMission;

public class EndEducationTrigger : MonoBehaviour {

	public Platform tutorialPlatform;

    void OnTriggerEnter(Collider collider)
    {
        // Reacts only to the shared obstacle collider; every other collider is ignored.
        if (collider == CollisionManagmentStorage.sharedStorage().obstacleCollider)
        {
            DataManager.playerState.TutorialGame = false;

			DataManager.playerState.Distance = 0f;

            TutorialManager.TutorialGame = false;
            TutorialManager.Change = true;
            if (DailyMissionManager.sharedInstance.IsAnyDailyMissionInProgress())
                DailyMissionManager.sharedInstance.currentDailyMission.UpdateOldMissionValue();

            GamePlayViewController.ChangeStateView(true, new List<string>{"FBFriends"});
            BonusManager.shared.AddStartBoostPackage();
			StartCoroutine (StartFirstInitMission ());
            StartCoroutine(ReleaseTutorialPlatform());

        }
    }

    //проживаем первую платформу, на которй в данный момент стоим, зараннее удаляем все объекты платформы)
    IEnumerator ReleaseTutorialPlatform() {
        yield return new WaitForSeconds(0.5f);
        tutorialPlatform.DeactivateDependantObjects();
        tutorialPlatform.gameObject.SetActive(false);

        //Игрок завершает обучение на этапе отсоновной игры
        Statistics.CustomEvent(Stats.Events.End_Tutorial);
        Statistics.endCustomTimeEvent(Stats.Events.Start_Tutorial);

    }

	IEnumerator StartFirstInitMission() {
		// Runs as soon as StartCoroutine is called, because it comes before the first yield.
		MissionManager.sharedInstance.FirstInitMission ();
		yield return null;
	}

}
