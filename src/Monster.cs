/*
 * Runs one enemy. FixedUpdate moves it by rigidbody velocity, either walking in direction or
 * chasing the player once found, and counts down the hurt timer. Damage arrives through OnHit,
 * which kills outright, or through OnStepHit and OnThrowHit, which cost one hit point each. Both
 * kinds of damage disable the trigger colliders, and trigger.enabled then serves as the alive flag
 * every entry point checks. OnDead updates run stats and plays the combo sound. FixedUpdate then
 * waits on the dead animation, hides the body, drops a coin and destroys the object. ResetState
 * restores position, hit points, animator flags and colliders.
 */
using UnityEngine;

public class Monster : MonoBehaviour {
   
	// data ------------
    public int maxHP = 1;	
    /// <summary>
    /// Set to maxHP in Awake and ResetState; only OnStepHit lowers it.
    /// </summary>
    private int hp;	

    /// <summary>
    /// Either 1 or -1; OnTurn flips it.
    /// </summary>
    public int direction = 1;
    public float force;         // move speed
    public bool doTurn;         // TurnAnimation
	public float deadFadeTime = 10f;	
	public float hurtLastTime = 5f;    
	public int score = 10;
	public int bounceForce = 30;

    private float hurtTime;
    private bool isHurt;

	// parts -------------
    public Collider trigger;
    public Collider triggerAttack;
    public GameObject monster;
    public GameObject effect;
    public Transform effectPivotTrans;
    public AudioClip deadClip;
    public AudioClip hurtClip;
    public AudioClip headHitClip;
    public AudioClip effectClip;
    public AudioClip walkClip;
	/// <summary>
	/// Static, so one value applies to every monster; while false, walking monsters stop having
	/// their velocity set, and physics alone carries them.
	/// </summary>
	public static bool isCanWalk = true;

    // animation ------------
    int hitLeftHash = Animator.StringToHash("IsHitLeft");
    int hitRightHash = Animator.StringToHash("IsHitRight");
    int hurtHash = Animator.StringToHash("IsHurt");
    int deadHash = Animator.StringToHash("IsDead");
    int directionHash = Animator.StringToHash("Direction");
    int walkHash = Animator.StringToHash("Base Layer.Walk");
    int hurtStateHash = Animator.StringToHash("Base Layer.Hurt");

    
    /// <summary>
    /// Runs from 0 to 1 and blends the model's yaw from 180 to 0 degrees.
    /// </summary>
    private float turnTime;
    private Animator animator;
    private Vector3 startPosition;
	
	// chase ---------
	public bool doChase;
	public float watchRadius = 5f;
	private bool isFind;
	
	// reward ---------
	public bool dropBigCoin;

    // core -----------------
    void Awake() {
        animator = GetComponentInChildren<Animator>();
        startPosition = transform.position;
        // Puts the center of mass 3 units below the origin, which makes the body harder to tip
        // over.
        rigidbody.centerOfMass = Vector3.down * 3;
        isFind = false;

        // Checked once in Awake, so a later volume change neither starts nor stops the walk loop.
        if(walkClip != null && GameRecordUtil.EffectVolumn > 0 ){
	        audio.loop = true;
	        audio.clip = walkClip;
	        audio.Play();
        }

        hp = maxHP;
    }
	
    void FixedUpdate() {
        // The rest of this call still runs for the current frame.
        if (GameState.state == eGameState.mission_complete) {
            gameObject.SetActive(false);
        }
		
		// current state
		AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(0);
		
		// Dead branch. The body is hidden, and one big coin dropped, once a state tagged Dead
		// passes 80% of its length, and the object is destroyed when deadFadeTime drops below
		// zero. Nothing past this return runs while dead.
		if (!trigger.enabled) {
			if (info.IsTag("Dead") && info.normalizedTime > 0.8f && monster.activeSelf) {
	            monster.SetActive(false);
				CreateBigCoin();
				if (effect) {
					effect.transform.position = effectPivotTrans.position;
					effect.SetActive(true);
				}
			}
			// Counts from the moment of death, independently of the animation; the object is
			// destroyed roughly deadFadeTime seconds later.
			deadFadeTime -= Time.deltaTime;
			if (deadFadeTime < 0) {
				Destroy(gameObject);
			}
			return;
		}
		
		// hurt state
		hurtTime -= Time.deltaTime;
        // Clears the hurt flag only after hurtLastTime seconds have elapsed.
        if (isHurt && hurtTime < 0 && animator.GetBool(hurtHash)) {
            isHurt = false;
            animator.SetBool(hurtHash, false);
        }
		
		CheckPlayer();
		
		if (doChase) {
			// Chasing begins only after CheckPlayer has found the player and only while the
			// animator is in Walk; isFind stays true from then on.
			if (isFind && info.nameHash == walkHash) {
		        Vector3 targetVec = PlayerControl.self.transform.position - transform.position;
		        targetVec.z = 0;
		        targetVec.Normalize();
		        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(targetVec), Time.deltaTime * 5);
				// Speed is force times the frame step: force 500 with a step of 0.02 gives 10
				// units per second toward the player.
				rigidbody.velocity = targetVec * force * Time.deltaTime;
			}
		} else {
			if (info.nameHash == walkHash && isCanWalk) {
		        // Keeps the current y velocity so gravity still acts, and zeroes z to keep the
		        // monster on its plane.
		        rigidbody.velocity = new Vector3(direction * force * Time.deltaTime, rigidbody.velocity.y, 0);
			}
		}
		
        if (doTurn) {
			turnTime = Mathf.Clamp(turnTime, 0, 1);
            // turnTime 1 gives yaw 0 and turnTime 0 gives yaw 180; it eases toward 1 while
            // direction is 1.
            animator.transform.localRotation = Quaternion.Euler(0, Mathf.Lerp(180, 0, turnTime), 0);
            turnTime = Mathf.Lerp(turnTime, direction == 1 ? 1 : 0, Time.deltaTime * 5);
        }
		
    }
	
	private void CheckPlayer() {
		if (!doChase || isFind) return;
		// Any collider on the player layer within watchRadius counts as found.
		Collider[] hits = Physics.OverlapSphere(transform.position, watchRadius, Layer.player);
		if (hits.Length > 0) {
			isFind = true;	
		}
	}

    void OnTriggerEnter(Collider other) {
        // turn around
        if (!doChase && other.gameObject.layer == Layer.TurnTriggerIndex) {
            OnTurn();
        }
    }

    public void OnTurn() {
        direction = direction == 1 ? -1 : 1; 
    }

    public void OnReset() {
        animator.Play(walkHash);
    }

    // death
    public void OnHit() {
        // A second hit on a dead monster returns here, so stats are counted once.
        if (!trigger.enabled) return;
        trigger.enabled = false;
        triggerAttack.enabled = false;
        rigidbody.isKinematic = true;
        collider.enabled = false;
        // Facing right (direction 1) plays the left-hit animation.
        if (direction == 1) {
            animator.SetBool(hitLeftHash, true);
        } else {
            animator.SetBool(hitRightHash, true);
        }
        GameTools.PlayEff(audio,effectClip);
        // true skips the Dead bool and the dead clip, so the hit animation plays instead.
        OnDead(true);
    }

    private void OnRoundBall() {
        OnSpinBall();   
    }

    /// <summary>
    /// OnHit makes the same alive check itself.
    /// </summary>
    private void OnSpinBall() {
		if (!trigger.enabled) return;
        OnHit();
    }

    private void OnExplode() {
        OnHit();
    }

    public void OnThrowHit() {
        OnStepHit(false);
    }
	
	public void OnStepHit(bool isStep = true) {
		if (!trigger.enabled) return;
		// With maxHP 2, the first stomp leaves hp at 1 and plays the hurt animation; the second
		// takes it to 0 and kills.
		hp--;
		if (hp > 0) {
			animator.SetBool(hurtHash, true);
			hurtTime = hurtLastTime;
			isHurt = true;
            GameTools.PlayEff(audio,hurtClip);
		} else {
			trigger.enabled = false;
			triggerAttack.enabled = false;
			rigidbody.isKinematic = true;
			collider.enabled = false;
			OnDead(false);
		}
                      
		// A throw passes false, so the player gets no step or bounce; a stomp bounces the player
		// whether or not it kills.
		if (isStep) {
        	PlayerControl.self.ApplyStep();
            PlayerControl.self.OnBounce(bounceForce);			
		}
	}

    public void OnHeadHit() {
        // Replaces only the y velocity with bounceForce and keeps x and z.
        GetComponent<Rigidbody>().velocity = new Vector3(rigidbody.velocity.x, bounceForce, rigidbody.velocity.z);
        GameTools.PlayEff(audio, headHitClip);
    }

    public void OnDead(bool isDirectDie) {
		PlayerConfig config = ConfigManager.Instance.GetConfig<PlayerConfig>("Player");
		TmpRecordMgr.Instance.playerStat.Score += score;
		TmpRecordMgr.Instance.playerStat.Enemy ++;
		TmpRecordMgr.Instance.playerStat.Soul ++;
		PlayerControl.self.comboCount ++;
		// The combo count is raised before the lookup and clamped into range: with three sounds
		// and a combo of 5, index 2 plays.
		GameTools.PlayEff(audio,config.comboSounds[Mathf.Clamp(PlayerControl.self.comboCount, 0, config.comboSounds.Length - 1)]);
        if (!isDirectDie) {
			animator.SetBool(deadHash, true);
            GameTools.PlayEff(audio, deadClip);
        }
        PlayPanel.self.attackEffect.SetActive(false);
    }
	
	void CreateBigCoin() {
		if (!dropBigCoin) return;
		MonsterConfig monsterConfig = ConfigManager.Instance.GetConfig<MonsterConfig>("MonsterConfig");
		// Spawned at the monster's position plus bigCoinShift, and only when dropBigCoin is set.
		GameObject obj = (GameObject)Instantiate(monsterConfig.bigCoin, transform.position + monsterConfig.bigCoinShift, Quaternion.identity);
		obj.SetActive(true);
	}
	
	public void ResetState() {
		transform.position = startPosition;
		gameObject.SetActive(true);
		monster.SetActive(true);
		if (effect) effect.SetActive(false);
		hp = maxHP;
		isHurt = false;
		animator.SetBool(hurtHash, false);
		animator.SetBool(hitLeftHash, false);
		animator.SetBool(hitRightHash, false);
		animator.SetBool(deadHash, false);
		// Forces the Walk state rather than waiting for the animator to return there from the
		// cleared flags.
		animator.Play(walkHash);
		trigger.enabled = true;
		triggerAttack.enabled = true;
		collider.enabled = true;
		rigidbody.isKinematic = false;
		// Resets to 10, not to any value set in the Inspector.
		deadFadeTime = 10f;
	}
}
