/*
 * A daily-mission rune that, after the base setup, keeps the RuneObjectCollisionListener found on
 * itself or its children.
 */
using UnityEngine;

public class RuneObjectDaily : RuneObject
{
    [HideInInspector]
    public RuneObjectCollisionListener collisionListener; 
    
    public override void Awake()
    {
        base.Awake();
        collisionListener = GetComponentInChildren<RuneObjectCollisionListener>();
    }
       
}
