/*
 * Runs a stationary boss that Boss07Platform raises into view, which then starts an attack and
 * throws a fireball. It uses a shorter attack cycle with no invincibility window and spawns no
 * minions.
 */
using UnityEngine;
using ZPStudio;

public class Boss07 : BossBase
{
    public bool doAttack = false;
    public GameObject fireBallPrefab;

    public float watchDistance = 10f;
    public float watchRadius = 4f;

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (doAttack)
        {
            CheckState();
        }
    }

    protected override void BeHurt()
    {
        // Unlike the base, a hit sets attackFadeTime to -1, so CheckState makes canAttack true on
        // the next step.
        att.hp--;
        BossPanel.self.UpdateHP(att.hp);
        attackFadeTime = -1;
        if (att.hp > 0)
        {
            hurtFlashTime = hurtFlashLastTime;
            GameTools.PlayEff(audio, effectClip);
        }
        else
        {
            Dead();
        }
    }

    public void ThrowFireBall()
    {
        GameObject fireball = (GameObject)Instantiate(fireBallPrefab, transform.position + Vector3.up * 2f, Quaternion.identity);
        // The fireball flies at 50 units per second in the facing direction.
        fireball.rigidbody.velocity = Vector3.right * direction * 50f;
    }

    void CheckState()
    {
        if (canAttack)
        {
            return;
        }
        attackFadeTime -= Time.deltaTime;
        // Here the end of the attack window alone restores canAttack.
        if (attackFadeTime < 0f && !isAttackFade)
        {
            isAttackFade = true;
            canAttack = true;
        }
    }

    public void SetDir(int dir)
    {
        direction = dir;
        // Only direction 1 faces 0 degrees; any other value faces 180.
        animatorTrans.localRotation = Quaternion.Euler(0f, dir == 1 ? 0 : 180, 0f);
    }

    public void Appear(Transform trans)
    {
        StartAttack();
    }

    protected override void HandleGenerate()
    {
        
    }

    void OnDrawGizmos()
    {
        if (doAttack)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position + Vector3.right * watchDistance * direction, watchRadius);
        }
    }
}
