/*
 * Holds the obtained sprite and the description, reward and progress text meshes for one goal's
 * on-screen item.
 */
using Prime31;
using UnityEngine;
using Norvitia;

public class GoalItem : NorvitiaMonoBehaviour
{
    public tk2dSprite spriteObtained;
    public tk2dTextMesh textGoalDescription;
    public tk2dTextMesh textGoalReward;
    public tk2dTextMesh textGoalProgress;

    public GoalItem()
    {
    }
}
