/*
 * Runs a walking boss that patrols, turns at turn triggers and walls, may jump at jump markers,
 * summons on a timer and, while doAttack is set, attacks a player found ahead of it. Each physics
 * step runs BossBase.FixedUpdate first, then sets horizontal velocity from the walk state and
 * turns the model. It then runs the attack cycle: CheckPlayer calls StartAttack, and CheckState
 * counts the attack and recovery windows down until canAttack is true again.
 */
using UnityEngine;
using ZPStudio;
using System.Collections;

public class Boss01 : BossBase
{
    public bool doAttack = false;
    public bool doSummon = false;
    float summonTime = 0f;
    public AudioClip summonClip;

    public float watchDistance = 10f;
    public float watchRadius = 4f;
    public float summonInterval = 10f;

    public override void Start()
    {
        base.Start();
        // A boss that starts facing left pulses its Direction parameter so the animator turns it
        // to match.
        if (direction == -1)
        {
            animator.SetInteger(directionHash, direction);
            StartCoroutine(ExeTurn());
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (animator.GetCurrentAnimatorStateInfo(0).nameHash == walkHash)
        {
            GameTools.Play(audio, walkClip);
            // Velocity is written only while the body is not kinematic, and Dead makes it
            // kinematic. In FixedUpdate, Time.deltaTime is the fixed step, so force 500 with a
            // 0.02 s step gives 10 units per second.
            if (!rigidbody.isKinematic)
                rigidbody.velocity = new Vector3(direction * force * Time.deltaTime, rigidbody.velocity.y, 0f);
        }
        else
        {
            if (!rigidbody.isKinematic)
                rigidbody.velocity = new Vector3(0f, rigidbody.velocity.y, 0f);
        }
        if (directTurn)
        {
            turnTime = Mathf.Clamp(turnTime, 0f, 1f);
            // A turnTime of 1 faces 0 degrees and 0 faces 180 degrees; moving 5 per second, a full
            // turn takes 0.2 s.
            animatorTrans.localRotation = Quaternion.Euler(0f, Mathf.Lerp(180f, 0f, turnTime), 0f);
            turnTime = Mathf.MoveTowards(turnTime, (direction == 1 ? 1 : 0), Time.deltaTime * 5);
        }

        if (doAttack)
        {
            CheckPlayer();
            CheckState();
        }

        CheckCapsule();

        //召唤
        summonTime -= Time.deltaTime;
        // summonTime starts at 0, so the first summon fires on the first physics step and then
        // once every summonInterval seconds.
        if (summonTime < 0f)
        {
            summonTime = summonInterval;
            HandleSummon();
        }
    }

    void CheckPlayer()
    {
        // The sphere sits watchDistance ahead in the facing direction, e.g. 10 units to the left
        // when direction is -1.
        Collider[] colliders = Physics.OverlapSphere(tr.position + Vector3.right * watchDistance * direction, watchRadius, Layer.player);
        if (colliders.Length > 0)
        {
            StartAttack();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == Layer.TurnTriggerIndex)
        {
            OnTurn();
        }
        else if (other.gameObject.CompareTag("Jump"))
        {
            HandleJump();
        }
    }

    void OnCollisionEnter(Collision col)
    {
        if (col.gameObject.CompareTag("Wall"))
        {
            float radius = bossCollider.radius;
            foreach (var item in col.contacts)
            {
                float distance = (item.point - tr.position).magnitude;
                // Only contacts farther than the capsule radius from the pivot count. direction is
                // pointed at the wall and then flipped by OnTurn, so the boss ends up facing away
                // from the wall.
                if (distance > radius)
                {
                    if (item.point.x > tr.position.x)
                    {
                        direction = 1;
                    }
                    else if (item.point.x < tr.position.x)
                    {
                        direction = -1;
                    }
                    OnTurn();
                }
            }
        }
    }

    public void OnTurn()
    {
        direction = direction == 1 ? -1 : 1;
        if (!directTurn)
        {
            animator.SetInteger(directionHash, direction);
            StartCoroutine(ExeTurn());
        }
    }

    /// <summary>
    /// Direction works as a one-frame pulse: it is set, then reset to 0 on the next frame.
    /// </summary>
    IEnumerator ExeTurn()
    {
        yield return 1;
        animator.SetInteger(directionHash, 0);
    }

    /// <summary>
    /// When attackFadeTime runs out, the weapon is disabled, invincibleFlag is hidden and
    /// invincibleFadeTime opens a second window. Once that ends, canAttack returns, so with 2 s and
    /// 3 s the next attack comes 5 s later. BeHurt sets invincibleFadeTime to -1, which ends the
    /// second window early.
    /// </summary>
    void CheckState()
    {
        if (canAttack)
        {
            return;
        }
        attackFadeTime -= Time.deltaTime;
        invincibleFadeTime -= Time.deltaTime;
        if (attackFadeTime < 0f && !isAttackFade)
        {
            isAttackFade = true;
            invincibleFlag.SetActive(false);
            invincibleFadeTime = att.invincibleFadeTime;
            animator.SetTrigger(attackOverHash);
            if (weapon)
            {
                weapon.collider.enabled = false;
            }
        }
        if (isAttackFade && invincibleFadeTime < 0f && !isInvincibleFade)
        {
            canAttack = true;
            isInvincibleFade = true;
            invincibleFlag.SetActive(true);
        }
    }

    void HandleSummon()
    {
        animator.SetTrigger(doSummonHash);
        GameTools.PlayEff(audio, summonClip);
    }

    void HandleJump()
    {
        // Range(0, 100) yields 0 to 99, so the jump happens for 75 of the 100 values.
        if (Random.Range(0, 100) < 75)
        {
            rigidbody.velocity = new Vector3(rigidbody.velocity.x, jumpForce, rigidbody.velocity.z);
        }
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
