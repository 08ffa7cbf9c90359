/*
 * A prize rune whose first child starts hidden 10 units up. It drops into place once the player
 * comes within 35 units. If the player passes it by 5 units without touching it, it reports a lost
 * prize.
 */
using UnityEngine;
using System.Collections;
using Runner.PersonController;
using Runner.UI;

public class RuneObjectPrizeCoins : RuneObject
{
    [SerializeField]
    private const float RUNE_MOVE_DOWN_SPEED = 20f;

    private const float SPAWN_PRIZE_DISTANCE = 35f;
    private const float LOSE_PRIZE_DISTANCE = -5f;

    public ParticleSystem particleCoins;
    public ParticleSystem particleDust;

    private bool isMovingDown = false;
    private bool isLost = false;
    private bool isCollected = false;

    private Transform rune;

    public override void Start()
    {
        rune = cachedTransform.GetChild(0);
        rune.gameObject.SetActive(false);
        rune.position += Vector3.up * 10f;
    }    

    private void OnTriggerEnter(Collider other)
    {
        if (other == CollisionManagmentStorage.sharedStorage().playerCollider)
            isCollected = true;
    }

    protected override void FixedUpdate()
    {


        // isMovingDown is set inside the coroutine before its first yield, so only one drop
        // coroutine starts.
        if (!isMovingDown)
        {
            if (rune.position.z - PlayerController.sharedInstance.cachedTransform.position.z < SPAWN_PRIZE_DISTANCE)
            {
                StartCoroutine(MovePrizeDownCoroutine());
            }
        }
        else
        {
            if (!isCollected && !isLost)
            {
                // The lose event is sent once, because isLost stays set afterwards.
                if (rune.position.z - PlayerController.sharedInstance.cachedTransform.position.z < LOSE_PRIZE_DISTANCE)
                {
                    isLost = true;
                    PrizeCoins.SendLosePrizeEvent();
                }
            }
        }
    }

    IEnumerator MovePrizeDownCoroutine()
    {
        isMovingDown = true;
        rune.gameObject.SetActive(true);
        while (true)
        {
            if (GameManager.isGamePlaying())
            {
                // Falls 20 units per second while the game is playing and stays still while it is
                // not.
                rune.Translate(Vector3.down * RUNE_MOVE_DOWN_SPEED * Time.deltaTime);
                
                // On landing, the rune snaps to height 0 and the dust and coin particles play;
                // StopAllCoroutines ends this loop at its next yield.
                if (rune.localPosition.y <= 0.5f)
                {
                    particleDust.Play();
                    particleCoins.Play();
                    rune.localPosition = new Vector3(rune.localPosition.x, 0, rune.localPosition.z);
                    StopAllCoroutines();
                }
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }
    }

    
}
