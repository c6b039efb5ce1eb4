/*
 * Runs a boss that animates its walk, reports its transform to PlayPanel each step and plays its
 * summon animation on every minion spawn tick.
 */
using UnityEngine;
using ZPStudio;

public class Boss02 : BossBase
{
    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (animator.GetCurrentAnimatorStateInfo(0).nameHash == walkHash)
        {
            GameTools.Play(audio, walkClip);
        }

        CheckCapsule();

        if (PlayPanel.self)
            PlayPanel.self.CheckBoss(tr);
    }

    protected override void HandleGenerate()
    {
        base.HandleGenerate();
        animator.SetTrigger(doSummonHash);
    }

}
