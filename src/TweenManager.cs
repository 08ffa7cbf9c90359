/*
 * Stacks the magnet, high-jump and double-score indicators vertically as bonuses start and end. A
 * hidden indicator sits at zeroHeight. When its bonus is collected, it tweens to initialHeight and
 * every other active indicator moves up by heightStep. When a bonus finishes, the indicators above
 * it move down by heightStep and it snaps back to zeroHeight. Indicators must start at zeroHeight,
 * since Awake does not place them.
 */
using System.Collections.Generic;
using UnityEngine;

public class TweenManager : MonoBehaviour 
{
    public float zeroHeight = -160;
    public float initialHeight = 300;
    public float heightStep = 400;
    public float tweenSpeed = 1;

    private Vector3 zeroPosition;
    private float x;
    private float z;

    private List<GameObject> bonuses;
    public GameObject magnet; 
    public GameObject highJump; 
    public GameObject doubleScore; 

    /// <summary>
    /// All indicators share the magnet's local x and z of 0; zeroPosition is where a finished
    /// indicator is put back.
    /// </summary>
    private void Awake()
    {
        z = 0;
        x = magnet.transform.localPosition.x;
        zeroPosition = new Vector3(x, zeroHeight, z);

        bonuses = new List<GameObject>();
        bonuses.Add(magnet);
        bonuses.Add(highJump);
        bonuses.Add(doubleScore);
    }
    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Heights come from each indicator's current local y, so one that is still moving is measured
    /// mid-tween. With the defaults, a collected magnet goes to 300; if high jump is collected
    /// next, it goes to 300 and the magnet to 300 + 400 = 700.
    /// </summary>
    private void OnBonusCollected(GameObject collectedBonus)
    {
        foreach (GameObject bonus in bonuses)
        {
            if (bonus.gameObject.activeSelf)
            {
                float newHeight;
                if (bonus == collectedBonus)
                {
                    newHeight = initialHeight;
                }
                else 
                {
                    newHeight = bonus.transform.localPosition.y + heightStep;
                }
                TweenPosition.Begin(bonus, tweenSpeed, new Vector3(x, newHeight, z));
            }
        }
    }

    /// <summary>
    /// Continuing that example, if high jump ends first, the magnet at 700 is above it and moves to
    /// 300; if the magnet ends first, high jump at 300 stays.
    /// </summary>
    private void OnBonusFinished(GameObject finishedBonus)
    {
        foreach (GameObject bonus in bonuses)
        {
            if (bonus.gameObject.activeSelf && bonus != finishedBonus)
            {
                if (bonus.transform.localPosition.y > finishedBonus.transform.localPosition.y)
                {
                    float newHeight = bonus.transform.localPosition.y - heightStep;
                    TweenPosition.Begin(bonus, tweenSpeed, new Vector3(x, newHeight, z));
                }
            }
        }
        // Snapped rather than tweened, so the exact equality tests against zeroHeight in the
        // Collected handlers hold afterwards.
        finishedBonus.transform.localPosition = zeroPosition;
    }

    /// <summary>
    /// Only an indicator parked at zeroHeight is stacked, so collecting a bonus that is already
    /// shown moves nothing.
    /// </summary>
    public void OnMagnetCollected()
    {
        if (magnet.transform.localPosition.y == zeroHeight)
            OnBonusCollected(magnet);
    }

    public void OnHighJumpCollected() 
    {
        if (highJump.transform.localPosition.y == zeroHeight)
            OnBonusCollected(highJump);
    }

    public void OnDoubleScoreCollected()
    {
        if (doubleScore.transform.localPosition.y == zeroHeight)
            OnBonusCollected(doubleScore);
    }

    public void OnMagnetFinished()
    {
        OnBonusFinished(magnet);
    }

    public void OnHighJumpFinished()
    {
        OnBonusFinished(highJump);
    }

    public void OnDoubleScoreFinished()
    {
        OnBonusFinished(doubleScore);
    }
}
