/*
 * Shared logic for bosses. Awake caches components, collects spawn points from MonsterManager's
 * children and subscribes to PlayerControl.gameStartOverEvent. Start freezes the animator until
 * that event unfreezes it and shows the boss UI. While trigger is enabled, FixedUpdate runs the
 * hurt flash and timed minion spawning. Hits arrive through OnStepHit, OnHit and OnThrowHit, and
 * BeHurt lowers hp, calling Dead at zero. Dead disables trigger, which switches FixedUpdate to the
 * win sequence and later destroys the boss.
 */
using UnityEngine;
using ZPStudio;

public class BossBase : MonoBehaviour
{
    public float force;
    public int bounceForce = 30;
    public int jumpForce = 80;
    public int direction = 1;
    public bool directTurn = false;

    /// <summary>
    /// trigger.enabled serves as the alive flag: Dead disables it, and the hit handlers return
    /// early once it is off.
    /// </summary>
    public Collider trigger;
    public GameObject monster;
    public GameObject body;
    public GameObject effect;
    public Transform effectPivotTrans;

    public AudioClip attackClip;
    public AudioClip deadClip;
    public AudioClip effectClip;
    public AudioClip walkClip;

    public GameObject invincibleFlag;        //无敌标志

    protected GameObject winCamera;
    public GameObject bossUI;

    protected float attackFadeTime;
    protected float invincibleFadeTime;
    protected bool isAttackFade = false;
    protected bool isInvincibleFade = false;
    protected bool canAttack = false;
    public BossAttribute att;
    public float deadFadeTime = 10f;
    public float hurtFlashLastTime;
    /// <summary>
    /// Hits only do damage while this is below zero; it starts at 0 and drops below zero on the
    /// first live step.
    /// </summary>
    protected float hurtFlashTime;
    public float flashInterval;
    protected float flashTime;

    protected float turnTime;

    protected int isDeadHash = Animator.StringToHash("IsDead");
    protected int directionHash = Animator.StringToHash("Direction");
    /// <summary>
    /// Full-path state hash, compared against nameHash of the base layer.
    /// </summary>
    protected int walkHash = Animator.StringToHash("Base Layer.Walk");
    protected int attackHash = Animator.StringToHash("Attack");
    protected int doSummonHash = Animator.StringToHash("doSummon");
    protected int attackOverHash = Animator.StringToHash("AttackOver");

    protected Animator animator;
    protected Transform tr;
    protected Transform animatorTrans;
    protected CapsuleCollider bossCollider;
    /// <summary>
    /// Enabled only between StartAttack and the end of the attack window.
    /// </summary>
    protected Boss01Weapon weapon;

    public GameObject[] monsters;
    protected Transform[] generateTrans;
    protected BetterList<GameObject> generatedMonsters;
    public float generateInterval;
    protected float generateTime;
    public int generateLimited = 8;

    public virtual void Awake()
    {
        animator = GetComponentInChildren<Animator>();
        animatorTrans = animator.transform;
        tr = transform;
        generatedMonsters = new BetterList<GameObject>();
        bossCollider = collider as CapsuleCollider;
        // Each boss starts at full health.
        att.hp = att.maxHP;
        weapon = GetComponentInChildren<Boss01Weapon>();
        if (weapon)
        {
            weapon.collider.enabled = false;
        }

        // The subscription goes through the PlayerControl type, so OnDestroy must remove it.
        PlayerControl.gameStartOverEvent += HandleBossEvent;

        Transform manager = GameObject.Find("MonsterManager").transform;
        generateTrans = new Transform[manager.childCount];
        for (int i = 0; i < manager.childCount; i++)
        {
            generateTrans[i] = manager.GetChild(i);
        }

        winCamera = GameObject.Find("Game Complete").transform.FindChild("Position").gameObject;
    }

    public virtual void Start()
    {
        // The boss stays frozen until HandleBossEvent sets speed back to 1.
        animator.speed = 0f;
        canAttack = true;
        // The first minion spawns one generateInterval after start.
        generateTime = generateInterval;
    }

    public virtual void OnDestroy()
    {
        PlayerControl.gameStartOverEvent -= HandleBossEvent;
        UIManager.instance.ResetBossUI();
    }

    public virtual void FixedUpdate()
    {
        AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
        if (!trigger.enabled)
        {
            // deadFadeTime only counts down after death; with 10 the boss object is destroyed 10 s
            // after Dead.
            deadFadeTime -= Time.deltaTime;
            // The win sequence runs once, when the death animation passes 80 percent or
            // deadFadeTime runs out; hiding the monster marks it done.
            if (monster.activeSelf && ((info.IsTag("Dead") && info.normalizedTime > 0.8f) || deadFadeTime < 0f))
            {
                monster.SetActive(false);
                if (null != effect)
                {
                    effect.transform.position = effectPivotTrans.position;
                    effect.SetActive(true);
                }
                PlayerControl.self.transform.position = winCamera.transform.position;

                TmpRecordMgr.Instance.playerStat.Enemy++;

                PlayerControl.self.GameComplete();
                PlayPanel.self.GameComplete();
                winCamera.SetActive(true);
            }
            if (deadFadeTime < 0f)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            hurtFlashTime -= Time.deltaTime;
            if (hurtFlashTime > 0f)
            {
                flashTime -= Time.deltaTime;
                // flashTime runs from +flashInterval down to -flashInterval; the body shows while
                // it is positive, so with 0.1 it blinks 0.1 s on, 0.1 s off.
                if (flashTime < -flashInterval)
                {
                    flashTime = flashInterval;
                }
                if (body)
                {
                    body.SetActive(flashTime > 0f);
                }
            }
            else if (body)
            {
                // Once the flash is over, the body is forced visible in case it ended hidden.
                body.SetActive(true);
            }

            generateTime -= Time.deltaTime;
            if (generateTime < 0)
            {
                generateTime = generateInterval;
                HandleGenerate();
            }
        }
    }

    protected virtual void BeHurt()
    {
        att.hp--;
        BossPanel.self.UpdateHP(att.hp);
        // -1 ends a subclass's invincibleFadeTime window on its next CheckState.
        invincibleFadeTime = -1;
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

    protected void Dead()
    {
        GameState.state = eGameState.mission_complete;
        // Disabling trigger stops further hits and switches FixedUpdate to the death branch; the
        // kinematic body stops subclasses from writing velocity.
        trigger.enabled = false;
        rigidbody.isKinematic = true;
        collider.enabled = false;
        animator.SetBool(isDeadHash, true);
        GameTools.PlayEff(audio, deadClip);
    }

    public void OnThrowHit()
    {
        OnStepHit();
    }

    public void OnStepHit()
    {
        if (!trigger.enabled)
        {
            return;
        }
        // The hit is ignored while flashing, but the player still bounces on every step.
        if (hurtFlashTime < 0)
        {
            BeHurt();
        }
        PlayerControl.self.OnBounce(bounceForce);
    }

    void OnExplode()
    {
        OnHit();
    }

    public void OnHit()
    {
        if (!trigger.enabled)
        {
            return;
        }
        // During the flash, touching the boss hurts the player instead, unless invincibleStopTime
        // is not below zero.
        if (hurtFlashTime < 0)
        {
            BeHurt();
        }
        else if (PlayerControl.self.invincibleStopTime < 0)
        {
            PlayerControl.self.OnHurt();
        }
    }

    public virtual bool StartAttack()
    {
        // Returns false while an attack cycle is running, so callers can tell whether an attack
        // began.
        if (!canAttack)
        {
            return false;
        }
        animator.SetTrigger(attackHash);
        GameTools.PlayEff(audio, attackClip);
        attackFadeTime = att.attackFadeTime;
        // Resetting these lets a subclass's CheckState run both windows again.
        isAttackFade = false;
        isInvincibleFade = false;
        canAttack = false;
        if (weapon)
        {
            weapon.collider.enabled = true;
        }
        return true;
    }

    protected void CheckCapsule()
    {
        RaycastHit downHit;
        // point1 and point2 are the centres of the capsule's end spheres, so the cast covers the
        // collider's full height and no more.
        Vector3 point1 = transform.position + bossCollider.center + Vector3.up * (bossCollider.radius - bossCollider.height * 0.5f);
        // For height 4 and radius 1, point1 sits 1 unit below the centre and point2 1 unit above
        // it.
        Vector3 point2 = point1 + Vector3.up * (bossCollider.height - 2f * bossCollider.radius);
        // A platform within 10 units below puts the boss on the monster layer; the upward check
        // runs second, so a platform less than 1 unit overhead wins.
        if (Physics.CapsuleCast(point1, point2, bossCollider.radius, Vector3.down, out downHit, 10) && downHit.transform.gameObject.layer == Layer.platformIndex)
        {
            gameObject.layer = Layer.monsterIndex;
        }

        RaycastHit upHit;
        if (Physics.CapsuleCast(point1, point2, bossCollider.radius, Vector3.up, out upHit, 10) && upHit.distance < 1 && upHit.transform.gameObject.layer == Layer.platformIndex)
        {
            gameObject.layer = Layer.monsterFlashIndex;
        }
    }

    protected virtual void HandleGenerate()
    {
        if (monsters.Length <= 0 || generateTrans.Length <= 0)
            return;
        // Destroyed clones compare equal to null; walking backwards keeps RemoveAt from shifting
        // entries not yet checked.
        for (int i = generatedMonsters.size - 1; i >= 0; i--)
        {
            if (generatedMonsters[i] == null)
            {
                generatedMonsters.RemoveAt(i);
            }
        }
        // No more than generateLimited minions are alive at once.
        if (generatedMonsters.size >= generateLimited)
        {
            return;
        }
        GameObject monster = monsters[Random.Range(0, monsters.Length)];
        int index = Random.Range(0, generateTrans.Length);
        GameObject clone = (GameObject)Instantiate(monster, generateTrans[index].position, monster.transform.rotation);

        clone.SetActive(true);
        // New minions are launched upward at jumpForce from the spawn point.
        clone.rigidbody.velocity = Vector3.up * jumpForce;

        generatedMonsters.Add(clone);
    }

    private void HandleBossEvent()
    {
        animator.speed = 1f;
        // Shows the boss panel and fills it with the current hp.
        GameObject obj = UIManager.instance.ShowPanel("boss_UI", 0);
        BossPanel p = obj.GetComponent<BossPanel>();
        p.UpdateHP(att.hp);
    }

}
