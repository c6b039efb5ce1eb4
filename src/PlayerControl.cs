/*
 * Drives a single player character in a side-scrolling Unity game, turning fields and calls set by
 * other code (speed, wantedJumpTime, ApplyAttack, ApplyThrow, OnBounce) into rigidbody motion,
 * animator parameters, sounds and effects. Update runs the per-frame timers (invincibility, injury
 * flashing, slide, jump start, double jump, attack, push, throw cooldown) and turns the body to
 * face the way it moves. FixedUpdate calls updatePosition between the static beforeFixedUpdate and
 * afterFixedUpdate events; updatePosition builds moveSpeed from jumping, flight, gravity, slides,
 * moving parents and bounces and applies it to the rigidbody. The collision callbacks and the
 * capsule casts in CheckGrounded keep isGrounded, curGroundedObj and groundNormal current for
 * updatePosition. Damage goes through OnHurt into the clamped HP property and PlayerDead, which
 * sets GameState.state to dead; Resurrect sets it back to init and OnInitOver sets it to running.
 */
using System;
using UnityEngine;
using LitJson;
using ZPStudio;

public class PlayerControl : MonoBehaviour {
    #region 
    /// <summary>
    /// Assigned in Awake, so it holds the most recently awakened instance; other scripts reach the
    /// player through it.
    /// </summary>
    static public PlayerControl self;

    Animator animator;
    /// <summary>
    /// Parameter names are hashed once here so the animator setters below take ints each frame
    /// rather than strings.
    /// </summary>
    int speedHash = Animator.StringToHash("Speed");
    int attackHash = Animator.StringToHash("Attack");
    int pushHash = Animator.StringToHash("Push");
    int directionHash = Animator.StringToHash("Direction");
    int winHash = Animator.StringToHash("IsWin");
    int jumpHash = Animator.StringToHash("Jump");
    int secondJumpTimeHash = Animator.StringToHash("SecondJumpTime");
    int groundedHash = Animator.StringToHash("IsGrounded");
    int xiongdaDeadHash = Animator.StringToHash("XiongDaDead");
    int initHash = Animator.StringToHash("Init");
    int slideTimeHash = Animator.StringToHash("SlideTime");
    int heightHash = Animator.StringToHash("Height");
    int yVelocityHash = Animator.StringToHash("Y_Velocity");
    int flightHash = Animator.StringToHash("IsFlight");
    int throwHash = Animator.StringToHash("DoThrow");

    /// <summary>
    /// Full-path state hashes; the code compares them with nameHash of the current state on
    /// animator layer 0.
    /// </summary>
    int jumpNameHash = Animator.StringToHash("Base Layer.Jump");
    int doubleJumpHash = Animator.StringToHash("Base Layer.Double Jump");
    int inAirNameHash = Animator.StringToHash("Base Layer.jump_air");
    int hurtNameHash = Animator.StringToHash("Base Layer.GuangtouDead");
    int flightNameHash = Animator.StringToHash("Base Layer.Flight");
    int throwNameHash = Animator.StringToHash("throw.throw");
    int deadNameHash = Animator.StringToHash("Base Layer.XiongdaDead");

    int normalHash = Animator.StringToHash("Normal");

    /// <summary>
    /// Horizontal velocity per unit of speed: outside slides and parenting, moveSpeed.x is force *
    /// speed.
    /// </summary>
    public float force;
    public float slideForce;
    public float jumpForce;
    /// <summary>
    /// Added to vertical speed over time. It has to be negative for a jump to end, because
    /// isJumping only clears once moveSpeed.y drops below zero.
    /// </summary>
    public float gravity;

    public Flight flight;

    public float checkPointOffset;
    public float checkPointRadius;
    public Transform headTransform;
    public Transform frontTransform;

    /// <summary>
    /// Seconds since the current jump or bounce began; reset at each jump start and in OnBounce,
    /// advanced in updatePosition.
    /// </summary>
    private float jumpTime;
    private bool isJumping;
    /// <summary>
    /// A positive value asks for a jump; updatePosition consumes it by setting it to -1, and Update
    /// counts it down, so a request left unconsumed goes stale.
    /// </summary>
    public float wantedJumpTime;

    /// <summary>
    /// Signed horizontal input; its sign sets direction in Update, and an active slide overrides it
    /// with 1, -1 or 0.
    /// </summary>
    public float speed;
    public bool isTouched;
    /// <summary>
    /// Either 1 or -1, the sign of the last nonzero speed; it mirrors throw offsets and projectile
    /// velocity.
    /// </summary>
    private int direction;
    [HideInNormalInspector]
    public float turnTime;
    [HideInNormalInspector]
    public bool isGrounded;
    /// <summary>
    /// The object whose foot contact last grounded the player; if it is destroyed or deactivated,
    /// updatePosition clears isGrounded.
    /// </summary>
    private GameObject curGroundedObj;
    private bool isHead;

    /// <summary>
    /// Set after more than 0.2 s airborne while falling faster than 5 units/s; it turns monster
    /// contact into a stomp and triggers the landing smoke.
    /// </summary>
    private bool isFall;
    private float flyTime;

    /// <summary>
    /// Set to 0.1 by updatePosition when a jump is accepted; Update sees a positive value, starts
    /// the jump and resets it to -1.
    /// </summary>
    public float jumpFadeTime;
    public float attackFadeTime = 2f;
    private bool doAttack;
    /// <summary>
    /// Seconds left in the current attack. While it is positive, monster triggers get OnHit and
    /// monster attacks are ignored.
    /// </summary>
    private float attackStopTime;
    public GameObject attackEffect;

    /// <summary>
    /// Counts down in Update; ApplyThrow starts a throw only once it is at or below zero, and
    /// HandleThrow resets it to throwInterval.
    /// </summary>
    private float throwCD;
    public float throwInterval;
    public GameObject throwPrefab;
    public Vector3 throwShift;
    public Vector3 throwDirection;
    public float throwForce;

    public AudioClip throwSound;

    /// <summary>
    /// Counts down in Update; while it is positive, OnHurt and OnExplode ignore damage.
    /// </summary>
    public float invincibleStopTime;
    public float injureTime;
    /// <summary>
    /// The sign gives the slide direction and the magnitude the time left; zero means no slide.
    /// Update moves it toward zero from either side.
    /// </summary>
    public float slideStopTime;
    /// <summary>
    /// While set, a slide holds speed at 0 instead of ±1; landing clears it.
    /// </summary>
    public bool slideInit;
    
    /// <summary>
    /// Cycles from flashFadeTime down to -flashFadeTime while injured, and the body shows only
    /// while it is positive. With 0.2, the body is shown for 0.2 s and hidden for 0.2 s.
    /// </summary>
    private float flashStopTime;
    public float flashFadeTime = 0.2f;

    public float magnetTime;

    public Vector3 groundPosition;
    /// <summary>
    /// Normal of the last foot contact; updatePosition uses it to turn ground movement along the
    /// slope.
    /// </summary>
    public Vector3 groundNormal;

    public GameObject roleSkin;
    public GameObject[] bodys;
    public GameObject gun;

    /// <summary>
    /// True from PlayerDead until Resurrect; it blocks movement, damage and most of Update.
    /// </summary>
    public bool isXiongdaDead;
    public bool isHurtOver;

    public GameObject stepEffect;
    public ParticleEmitter fallGroundEmitter;
    public ParticleEmitter attackEmitter;

    public AudioClip jumpSound;
    public AudioClip secondJumpSound;
    public AudioClip fallGroundSound;
    public AudioClip manAttackSound;
    public AudioClip bearAttackSound;
    public AudioClip guangtouDeadSound;
    public AudioClip bearHurtSound;
    public AudioClip bearDeadSound;
    public AudioClip pushSound;
    public AudioClip winSound;
    public AudioClip resurrectSound;
    public AudioClip enterSound;
    /// <summary>
    /// Set to 0.2 s on each side contact while moving. While positive, velocity is written directly
    /// and the push animation and sound run.
    /// </summary>
    float pushTime;

    /// <summary>
    /// Update grants one nut each time this 30 s timer expires, as long as nutAddLimit is above
    /// zero.
    /// </summary>
    float nutAddTime;
    int nutAddLimit;

    bool petHpRevert = false;
    /// <summary>
    /// Percent chance that a hit is refunded when petHpRevert is set; it is compared against a roll
    /// from 0 to 99.
    /// </summary>
    int hpRevertChance = 0;

    /// <summary>
    /// How long the double-jump state lasts. While secondJumpTime is positive, the collider widens
    /// and throws are refused.
    /// </summary>
    public float secondJumpLastTime = 0.5f;
    /// <summary>
    /// Mark which of the two allowed air jumps have been used; both clear when grounded and not
    /// rising.
    /// </summary>
    private bool firstJump;
    private bool secondJump;
    private float secondJumpTime;

    public event Action resurrectEvent;

    /// <summary>
    /// Invoked once by OnInitOver and then cleared, so each subscription fires at most once.
    /// </summary>
    public static event Action gameStartOverEvent;

    /// <summary>
    /// These bracket updatePosition in every FixedUpdate.
    /// </summary>
    public static event Action beforeFixedUpdate;

    public static event Action afterFixedUpdate;

    /// <summary>
    /// The collider size read in Awake; the current values are eased toward either these or the
    /// attack size by AdjustCollider.
    /// </summary>
    private float normalColliderRadius;
    private float normalColliderHeight;
    private float currentColliderRadius;
    private float currentColliderHeight;

    /// <summary>
    /// During a double jump the collider eases toward height 3.6 and radius 1.8.
    /// </summary>
    private float attackColliderRadius = 1.8f;

    public CapsuleCollider playerCollider;

    private Vector3 velocity;
    private PlayerConfig playerConfig;

    private int maxHp = 1;

    /// <summary>
    /// Parent x position at the previous physics step, used to counter the motion of a moving
    /// parent.
    /// </summary>
    private float parentPreX;

    public int hp;

    public int comboCount;

    private Transform tr;
    /// <summary>
    /// Position at the last ground and head check; the casts rerun only after the player has moved.
    /// </summary>
    private Vector3 preCheckHGPos;

    //animator
    private AnimatorStateInfo stateInfo;
    private bool isInTransition;

    //join pet
    GameObject _petFbx;
    GameObject pet;
    bool petInit;

    public GameObject petPosition;
    /// <summary>
    /// Indexed by pet id minus one, with one prefab for each pet level from 1 to 3.
    /// </summary>
    public PetStruct[] petFbx;

    int petSpeed;

    /// <summary>
    /// Marks the current jump as a bounce; it is cleared as soon as isJumping ends.
    /// </summary>
    public bool isBounce;

    public float propWaitTime = 0.1f;
    public Prop[] prop;
    public Vector3 propMovement;
    public int propXfix = 5;
    public float propXSpeed = 20f;
    public float propYSpeed = 10f;

    Vector3 bounceSpeed;

    /// <summary>
    /// True for role ids 2 and 5, which show a gun while throwing.
    /// </summary>
    bool isUseGun;

    /// <summary>
    /// Set when a throw starts and cleared by updatePosition once the throw state ends or passes
    /// 80%.
    /// </summary>
    bool isInThrow;

    /// <summary>
    /// Optional path that a slide follows; splineTime holds the slide's full length in seconds.
    /// </summary>
    SplineController spline;
    float splineTime;

    /// <summary>
    /// Velocity worked out each physics step and then applied to the rigidbody.
    /// </summary>
    Vector3 moveSpeed;

    public bool isBounceFixed;

    

    bool phyChange = false;
    #endregion

    void Awake() {
        self = this;

        tr = transform;
        animator = gameObject.GetComponentInChildren<Animator>();

        // The saved role id decides whether throws use the gun, which starts hidden.
        int roleId = GameRecordUtil.GetInt("RoleID");
        isUseGun = (roleId == 2) || (roleId == 5);
        setGunVisible(false);

        attackEffect.SetActive(false);
        GameState.state = eGameState.init;

        // The collider's size at startup becomes the normal size that AdjustCollider restores.
        playerCollider = collider as CapsuleCollider;
        currentColliderRadius = normalColliderRadius = playerCollider.radius;
        currentColliderHeight = normalColliderHeight = playerCollider.height;

        playerConfig = ConfigManager.Instance.GetConfig<PlayerConfig>("Player");
        isXiongdaDead = false;
        isHurtOver = true;

        hp = GetMaxHp();
        direction = 1;
        // A turnTime of 1 with direction 1 starts the player facing right (yaw 90).
        turnTime = 1f;
        PlayerUpdate.ReadXml();

        phyChange = false;
    }

    void Start() {
        // The camera is pulled in to z -30 for the intro; OnInitOver moves it to -47.
        GameTools.PlayEff(audio, enterSound);
        CameraControl.self.adjustments.z = -30.0f;
    }

    void OnDestroy() {
        // If a temporary role was used, the previous role id is written back when the player is
        // destroyed.
        if (TmpRecordMgr.Instance.OldRoleId > 0) {
            GameRecordUtil.SetInt("RoleID", TmpRecordMgr.Instance.OldRoleId);
        }
    }
    #region Visibility
    /// <summary>
    /// Shows or hides every body piece; the injury flashing calls it each frame.
    /// </summary>
    public void setSuitVisible(bool var) {
        for (int i = 0; i < bodys.Length; i++) {
            if (null != bodys[i]) {
                bodys[i].SetActive(var);
            }
        }
    }

    public void setGunVisible(bool var) {
        if (isUseGun && gun != null) {
            // A hidden gun is both deactivated and moved to layer 8; a shown one goes to layer 0.
            gun.layer = var ? 0 : 8;
            gun.SetActive(var);
        }
    }
    #endregion
    public bool isInThrowAnim() {
        return isInThrow;
    }

    public int GetMaxHp() {
        // If a temporary role is active, the maximum role level decides HP; otherwise the saved
        // level of the current role does.
        int roleLevel = TmpRecordMgr.Instance.OldRoleId > 0 ? ConfigManager.Instance.RoleMaxLevel : GameRecordUtil.GetRoleLevel(GameRecordUtil.GetInt("RoleID"));
        var heroLevelData = ConfigManager.Instance.GetHeroLevelConfig(roleLevel);
        return heroLevelData.life;
    }

    #region interface methods
    public bool isCanJumpOrThrow() {
        // Refused while sliding, hurt, dead, flying or bouncing, or when the game is not running.
        if (slideStopTime != 0f || !isHurtOver || isXiongdaDead || flight.flightEnable || isBounce || GameState.state != eGameState.running) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Always starts a rightward slide, since slideStopTime becomes positive. With a spline and
    /// maxTime 2, after 0.5 s the position is the spline point at time 0.5.
    /// </summary>
    public void start_slide(SplineController control, float maxTime) {
        spline = control;
        splineTime = maxTime;
        slideStopTime = maxTime;
        if (spline) {
            spline.Setup(false);
        }
    }
    #endregion

    public int Direction {
        get {
            return direction;
        }
    }

    void updatePosition() {
        // Layer 0 state is cached here because Update and FixedUpdate both read it.
        stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        isInTransition = animator.IsInTransition(0);

        if (isInThrow) {
            // A throw ends once the animator leaves the throw state or passes 80% of it, outside a
            // transition; the gun is hidden again and, for gun roles, the trigger is reset.
            if ((stateInfo.nameHash != throwNameHash) || ((stateInfo.nameHash == throwNameHash) && (stateInfo.normalizedTime > .8f))) {
                if (!isInTransition) {
                    setGunVisible(false);
                    isInThrow = false;
                    if (isUseGun) {
                        animator.ResetTrigger(throwHash);
                    }
                }
            }
        }
        
        // Horizontal motion stops and no rigidbody update happens during the first 80% of the hurt
        // animation, after death, or in any game state other than running, init or
        // mission_complete.
        if ((stateInfo.nameHash == hurtNameHash && stateInfo.normalizedTime <= .8f) || isXiongdaDead || (GameState.state != eGameState.running && GameState.state != eGameState.init && GameState.state != eGameState.mission_complete)) {
            moveSpeed.x = 0f;
            return;
        }
        if (rigidbody.IsSleeping()) {
            rigidbody.WakeUp();
        }
        // The downward and upward casts run only after the position has changed since the last
        // check.
        if (preCheckHGPos != tr.position) {
            preCheckHGPos = tr.position;
            CheckGrounded();
            CheckHead();
        }       

        if (isGrounded) {
            // Grounding is dropped when the object stood on is gone or inactive, without waiting
            // for a collision callback.
            if (null == curGroundedObj || (!curGroundedObj.activeSelf)) {
                isGrounded = false;
            }
        }

        if (!isGrounded) {
            flyTime += Time.deltaTime;
            // Needs both more than 0.2 s in the air and a drop faster than 5 units/s, so short
            // hops do not count as falls.
            if ((moveSpeed.y < -5f) && (flyTime > .2f)) {
                isFall = true;
            }
        } else {
            flyTime = 0f;

            slideInit = false;
        }

        if (!isInTransition) {
            animator.SetFloat(speedHash, Mathf.Abs(speed));
        }

        animator.SetBool(groundedHash, isGrounded);

        // At the top of a jump isJumping ends, and gravity integration below takes over.
        if (isJumping && moveSpeed.y < 0f) {
            isJumping = false;
            animator.SetBool(jumpHash, isJumping);
        }

        // Landing restores both air jumps.
        if (isGrounded && !isJumping) {
            if (firstJump || secondJump) {
                firstJump = secondJump = false;
            }
        }

        // The first request sets firstJump; a second one before landing sets secondJump; any
        // further request is dropped until the flags clear on the ground.
        if (wantedJumpTime > 0f) {
            wantedJumpTime = -1f;
            if (!firstJump) {
                jumpFadeTime = 0.1f;
                firstJump = true;
                secondJump = false;           
            }
            else if (!secondJump) {
                secondJump = true;
                jumpFadeTime = 0.1f;
            }
        }

        // Overlapping a platform or rising faster than 20 puts the player on the PlayerFlash
        // layer, and falling faster than 20 puts it back on the player layer; speeds in between
        // keep the current layer.
        if (Physics.CheckSphere(tr.position + playerCollider.center, playerCollider.height / 2f - playerCollider.radius, Layer.platform) || moveSpeed.y > 20f)
        {
            gameObject.layer = Layer.PlayerFlashIndex;
        }
        else if (moveSpeed.y < -20f)
        {
            gameObject.layer = Layer.playerIndex;
        }
        jumpTime += Time.deltaTime;
        flight.fligtObject.SetActive(flight.flightEnable);
        // Jumps use the closed form v = jumpForce + gravity * t. With jumpForce 20 and gravity
        // -40, v is 10 at t = 0.25 and 0 at t = 0.5, after which the jump ends. Flight uses fixed
        // rise or sink speeds.
        if (isJumping) {
            if (isBounce) {
                moveSpeed.y = bounceSpeed.y + gravity * jumpTime;
            } else {
                moveSpeed.y = jumpForce + gravity * jumpTime;
            }
        } else if (flight.flightEnable) {
            moveSpeed.y = flight.isFlightPressed ? flight.flightForce : flight.flightGravity;
        } else if (!isGrounded) {
            moveSpeed.y += gravity * Time.deltaTime;
        } else {
            moveSpeed.y = 0f;
        }

        //slide
        if (slideStopTime != 0f) {
            if (spline != null) {
                tr.position = spline.getPointAtTime(splineTime - slideStopTime);
                moveSpeed = Vector3.zero;
            } else {
                moveSpeed.x = Mathf.Lerp(0, slideForce * speed, Mathf.Abs(slideStopTime/2));
            }
        } else if (tr.parent) {
            // When the parent moves against the player's heading, twice its speed times |speed| is
            // subtracted. With speed 1, a parent that moved -0.1 in 0.02 s gives -10, so
            // moveSpeed.x becomes force + 10. Motion in the same direction is not countered.
            float correctingSpeed = (tr.parent.position.x - parentPreX) * 2 * Mathf.Abs(speed) / Time.deltaTime;
            if (Mathf.Sign(tr.parent.position.x - parentPreX) == Mathf.Sign(speed)) correctingSpeed = 0;
            moveSpeed.x = force * speed - correctingSpeed;
            parentPreX = tr.parent.position.x;
        } else if (isBounce && Mathf.Abs(moveSpeed.x) > 0.01) {
            moveSpeed.x = force * speed + bounceSpeed.x;
        } else {
            moveSpeed.x = force * speed;
        }

        moveSpeed.z = 0f;

        // Ground motion is turned along the slope: right × groundNormal is the surface direction,
        // the length stays |moveSpeed|, and the vector is flipped if its x sign disagrees with the
        // intended x.
        if (isGrounded && !isBounce && !isJumping && moveSpeed!=Vector3.zero) {
            Vector3 v = moveSpeed;
            Vector3 n = Vector3.Cross(tr.right, groundNormal).normalized;
            float l = Mathf.Sqrt(moveSpeed.sqrMagnitude / n.sqrMagnitude);
            v.x = l * n.x;
            v.y = l * n.y;
            if (moveSpeed.x * v.x < 0) {
                v *= -1;
            }
            moveSpeed = v;
        }

        // Falls faster than 20 are left to the physics engine, with the velocity seeded once and
        // gravity added as force. Pushing writes velocity directly so obstacles can be shoved.
        // Otherwise the body is moved by MovePosition, with extra downward force to stay pressed
        // onto its ground.
        if (moveSpeed.y <= -20f) {
            if (rigidbody.velocity == Vector3.zero) {
                rigidbody.velocity = moveSpeed;   
            }
            rigidbody.AddForce(0, gravity, 0);
        } else if (pushTime>0) {
            rigidbody.velocity = moveSpeed;   
        } else {
            rigidbody.velocity = Vector3.zero;
            rigidbody.MovePosition(rigidbody.position + (moveSpeed * Time.deltaTime));
            if (isGrounded && curGroundedObj) {
                rigidbody.AddForce(0, 2 * gravity, 0);
            }
        }

        if (!isJumping) isBounce = false;
    }

    void Update() {
        stateInfo = animator.GetCurrentAnimatorStateInfo(0);
        isInTransition = animator.IsInTransition(0);
        // Forces the death animation back on if anything moved the animator out of it.
        if (isXiongdaDead && stateInfo.nameHash != deadNameHash) {
            animator.SetTrigger(xiongdaDeadHash);
            animator.CrossFade(deadNameHash, 0.01f);
        }
 

        invincibleStopTime -= Time.deltaTime;
        // Recovery ends when invincibility runs out or the hurt animation passes 80%.
        if (invincibleStopTime <= 0f || (stateInfo.nameHash == hurtNameHash && stateInfo.normalizedTime > .8f)) {
            isHurtOver = true;
        }


        injureTime -= Time.deltaTime;
        if (injureTime > 0f && isHurtOver) {
            flashStopTime -= Time.deltaTime;
            if (flashStopTime < -flashFadeTime) {
                flashStopTime = flashFadeTime;
            }

            setSuitVisible(flashStopTime > 0f);
        } else {
            setSuitVisible(true);
        }
	
        // Everything below runs only while alive, recovered, and running or completing the
        // mission.
        if (!isHurtOver || isXiongdaDead || (GameState.state != eGameState.running && GameState.state != eGameState.mission_complete)) {
            return;
        }
        ApplyMagnet();

        nutAddTime -= Time.deltaTime;
        if (nutAddTime < 0 && nutAddLimit > 0) {
            TmpRecordMgr.Instance.playerStat.NutCount++;
            nutAddLimit--;
            nutAddTime = 30.0f;
        	PlayPanel.self.UpdateUI();
        }

		// The animator gets the absolute slide time, and only when it changes.
		slideStopTime = Mathf.MoveTowards(slideStopTime, 0, Time.deltaTime);
        if (animator.GetFloat(slideTimeHash) != Mathf.Abs(slideStopTime))
            animator.SetFloat(slideTimeHash, Mathf.Abs(slideStopTime));
        // During a slide, speed is pinned and attackStopTime is held at 0.1, so the slide hits
        // monsters and ignores monster attacks. The attack effect stays off, because after the
        // decrement below the value is under 0.1.
        if(slideStopTime > 0)
        {
	    	speed = slideInit ? 0 : 1;
	    	attackStopTime = 0.1f;
        }
        else if(slideStopTime < 0)
        {
	    	speed = slideInit ? 0 : -1;
	    	attackStopTime = 0.1f;
        }

        if (speed > 0) {
            direction = 1;
        } else if (speed < 0) {
            direction = -1;
        }

        // Flight pins the player facing right. Otherwise turnTime eases toward 1 or 0 at a rate of
        // 10 per second, and the yaw lerps from 270 to 90 degrees.
        turnTime = flight.flightEnable ? 1f : Mathf.Clamp(turnTime, 0f, 1f);
        tr.rotation = Quaternion.Euler(0, Mathf.Lerp(270f, 90f, turnTime), 0);
        turnTime = Mathf.Lerp(turnTime, direction == 1 ? 1 : 0, Time.deltaTime * 10);

        wantedJumpTime -= Time.deltaTime;
        jumpFadeTime -= Time.deltaTime;
        // Starts the jump accepted by updatePosition. The sound and the double-jump crossfade are
        // skipped while attacking. A second jump resets jumpTime, so it gets the full jumpForce
        // again.
        if (jumpFadeTime > 0f) {
            jumpFadeTime = -1f;
            if (attackStopTime < 0.0f)
            {
                if (!secondJump) {
                    GameTools.PlayEff(audio, jumpSound);
                }else{
                    secondJumpTime = secondJumpLastTime;
                    animator.CrossFade(doubleJumpHash, 0.1f);
	                GameTools.PlayEff(audio, secondJumpSound);
 		            CastSmoke();
                }
            }
 
            isJumping = true;
            jumpTime = 0f;
            if (attackStopTime < 0.0f && !secondJump)
            {
                animator.SetBool(jumpHash, isJumping);
            }


            moveSpeed.y = jumpForce;
            animator.SetBool(groundedHash, false);
        }

        secondJumpTime -= Time.deltaTime;
        animator.SetFloat(secondJumpTimeHash, secondJumpTime);
        // While the double jump lasts, the collider grows toward the attack size.
        if (secondJumpTime > 0f) {
            AdjustCollider(2f * attackColliderRadius, attackColliderRadius);
        }


        throwCD -= Time.deltaTime;

        attackStopTime -= Time.deltaTime;
        const float attackEffectEndTime = 0.1f;
        // The attack bool follows the timer, but the effect only shows while more than 0.1 s
        // remain.
        animator.SetBool(attackHash, attackStopTime > 0f);
        attackEffect.SetActive(attackStopTime > attackEffectEndTime);

        if (attackStopTime > 0f) {
            if (manAttackSound != null) {
                if (audio.clip != bearAttackSound)
                    audio.clip = bearAttackSound;
                if (!audio.isPlaying)
                    audio.Play();
            }
            attackEmitter.Emit();
        } else if (audio.isPlaying && audio.clip == bearAttackSound) {
            audio.Stop();
            audio.clip = null;
        }

        // The normal collider size comes back only when neither a double jump nor an attack is
        // active.
        if (secondJumpTime < 0f && attackStopTime < 0f) {
            AdjustCollider(normalColliderHeight, normalColliderRadius);
        }

        pushTime -= Time.deltaTime;

        // The push sound and animation need both horizontal input and recent side contact.
        if (speed != 0 && pushTime > 0)
        {
            if (pushSound != null) {
                if (audio.clip != pushSound)
                    audio.clip = pushSound;
                if (!audio.isPlaying)
                    audio.Play();
            }

            animator.SetBool(pushHash, true);
        }
        if (speed == 0 || pushTime < 0)
        {
            if (audio.isPlaying && audio.clip == pushSound) {
                audio.Stop();
                audio.clip = null;
            }

            animator.SetBool(pushHash, false);
        }
    }

    void FixedUpdate() {
        if (beforeFixedUpdate != null)
            beforeFixedUpdate();

        updatePosition();

        if (afterFixedUpdate != null)
            afterFixedUpdate();
    }

    void OnTriggerEnter(Collider other) {
        // Touching a monster's body hits it while attacking, or stomps it while falling.
        if (other.gameObject.layer == Layer.MonsterTriggerIndex) {
            if (attackStopTime > 0f) {
                other.transform.SendMessage("OnHit", SendMessageOptions.DontRequireReceiver);
            } else if (isFall) {
                other.transform.SendMessage("OnStepHit", SendMessageOptions.DontRequireReceiver);
            }
        } else if (other.gameObject.layer == Layer.MonsterAttackIndex) {
            // Monster attacks do no harm during an attack, a fall or invincibility.
            if (attackStopTime > 0f || isFall || invincibleStopTime > 0f) {
                return;
            }
            OnHurt();
        }
    }

    void OnCollisionEnter(Collision col) {
        // First contact goes through the same classification as continued contact.
        OnCollisionStay(col);
    }
        
    void OnCollisionExit(Collision col) {        
        // Leaving the object stood on ends grounding; other objects do not affect it.
        if (col.gameObject == curGroundedObj) {
            isGrounded = false;
        }
    }

    void OnCollisionStay(Collision col) {
        
        int layer = col.gameObject.layer;
        // Coins and props never change grounding, pushing or head bumps.
        if(layer == Layer.coinIndex || layer == Layer.PropIndex)
        {
            return;
        }

        bool upright = false;
        bool side = false;
        bool down = false;

        float adjustDistance = playerCollider.radius;
        foreach (ContactPoint cp in col.contacts) {
            if (collider.gameObject != gameObject) continue;

            // Contacts within one collider radius of the feet count as ground, contacts within one
            // radius of the head count as head, and the rest count as side. With radius 0.5 and
            // height 2, a contact 0.3 above the feet is ground and one 1.0 above is side.
            float distToFeet = (cp.point - tr.position).magnitude;
            float distToHead = (cp.point - (tr.position + Vector3.up * currentColliderHeight)).magnitude;
            
            if (distToFeet > adjustDistance && distToHead > adjustDistance) {
                side = true;
            } else if (distToFeet <= adjustDistance) {
                // In flight a foot contact does not ground the player, but the ground normal,
                // camera and OnGrounded message still update.
                if (!flight.flightEnable) {
                    down = true;
                    isGrounded = true;
                    isBounceFixed = false;
                    curGroundedObj = col.gameObject;
                }
                groundNormal = cp.normal;
                CameraControl.self.OnGround(tr.position.y);
                col.transform.SendMessage("OnGrounded", SendMessageOptions.DontRequireReceiver);
            } else {
                // A fixed obstacle at head height marks a crush; a movable one counts as a push.
                if ((col.rigidbody == null || col.rigidbody.isKinematic) && layer == Layer.obstacleIndex) {
                    upright = true;
                } else if (layer == Layer.obstacleIndex) {
                    side = true;
                }
                // A head bump while rising stops the rise, ends the jump and sends OnHead with the
                // contact point, but only if the contact lies within the collider's x extent.
                if (isJumping || flight.flightEnable) {
                    if (cp.point.x > playerCollider.bounds.min.x && cp.point.x < playerCollider.bounds.max.x) {
                        moveSpeed.y = 0;
                        animator.SetBool(jumpHash, isJumping = false);
                        col.collider.SendMessage("OnHead", cp.point, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        pushTime = side && speed != 0 ? 0.2f : pushTime;

        // If this object was the ground but gave no foot contact this time, the player has stepped
        // off it.
        if (!down && isGrounded && curGroundedObj == col.gameObject) {
            isGrounded = false;
        }
        if (isGrounded) {
            comboCount = 1;
        }

        // A landing after a real fall plays smoke and sound once, then clears isFall.
        if (isFall && isGrounded) {
            CastSmoke();
            GameTools.PlayEff(audio, fallGroundSound);
            isFall = false;
        }

        // Being grounded while this collision holds a fixed obstacle at head height kills the
        // player outright.
        if (isGrounded && upright) {
            DirectDead();
        }
    }

    void CheckGrounded() {
        // These are the centres of the capsule's two end spheres. With height 2, radius 0.5 and
        // centre y 1, they sit at y+0.5 and y+1.5; the whole capsule is swept down one unit.
        Vector3 capsuleBottom = tr.position + playerCollider.center + Vector3.up * (-playerCollider.height * 0.5f + playerCollider.radius);
        Vector3 capsuleTop = capsuleBottom + Vector3.up * (playerCollider.height - 2f * playerCollider.radius);
        RaycastHit[] hits = Physics.CapsuleCastAll(capsuleBottom, capsuleTop, playerCollider.radius, Vector3.down, 1f);
        if (hits.Length > 0) {
            for (int i = 0; i < hits.Length; i++) {
                // Solid hits notify the camera, reset the layer on platforms and pass the player's
                // velocity as force to background bodies. Every hit except the player's own,
                // triggers included, gets OnGrounded when falling or OnStand otherwise.
                if (hits[i].transform != tr) {
                    if (!hits[i].collider.isTrigger) {
                        CameraControl.self.OnGround(tr.position.y);
                        if (hits[i].transform.gameObject.layer == Layer.platformIndex) {
                            gameObject.layer = Layer.playerIndex;
                        }
                        if (hits[i].transform.gameObject.layer == Layer.backgroundIndex)
                        {
                            hits[i].rigidbody.AddForce(rigidbody.velocity);
                        }
                    }

                    hits[i].transform.SendMessage(isFall ? "OnGrounded" : "OnStand", SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        #region RayFloorSensor
        // The ray starts one unit above the feet, so a distance over 1 means the ground is below
        // the feet; with no hit, Height is left unchanged.
        Ray myRay = new Ray(tr.position + Vector3.up, Vector3.down);
        RaycastHit hit;
        float fallDis = 0f;
        if (Physics.Raycast(myRay, out hit)) {
            fallDis = hit.distance;
            animator.SetFloat(heightHash, fallDis);
        }

        if (!isGrounded && fallDis > 1f) {
            animator.SetFloat(yVelocityHash, moveSpeed.y);
        }
        #endregion
    }

    void CheckGroundPlatform() {
    }

    void CheckHead() {
        Vector3 capsuleBottom = transform.position + playerCollider.center + Vector3.up * (-playerCollider.height * 0.5f + playerCollider.radius);
        Vector3 capsuleTop = capsuleBottom + Vector3.up * (playerCollider.height - 2f * playerCollider.radius);
        // Same capsule as CheckGrounded, swept one unit upward; a platform overhead switches the
        // player to the PlayerFlash layer.
        RaycastHit[] hits = Physics.CapsuleCastAll(capsuleBottom, capsuleTop, playerCollider.radius, Vector3.up, 1f);
        if (hits.Length > 0) {
            for (int i = 0; i < hits.Length; i++)
            {
                if (hits[i].transform != tr)
                {
                    if (hits[i].transform.gameObject.layer == Layer.platformIndex)
                    {
                        gameObject.layer = Layer.PlayerFlashIndex;
                    }

                    if (hits[i].transform.gameObject.layer == Layer.backgroundIndex)
                    {
                        hits[i].rigidbody.AddForce(rigidbody.velocity);
                    }
                }
            }
        }
    }

    public void OnParent(Transform pt) {
        tr.parent = pt;
        // Seeding parentPreX makes the first correction step see no parent motion.
        parentPreX = pt.transform.position.x;
    }


    public void OnBounce(float _force, Vector3 _direction, bool _fixed) {
        // A second bounce is ignored until the current one ends in updatePosition.
        if (isBounce) {
            Debug.Log("player is onbounce already");
            return;
        }
        isBounceFixed = _fixed;
        bounceSpeed = _direction * _force;
        if (slideStopTime == 0f) {
            GameTools.PlayEff(audio, throwSound);
        }
        // Clearing the jump flags makes the next jump request after the bounce count as a first
        // jump.
        firstJump = false;
        secondJump = false;
        isBounce = true;
        isJumping = true;
        jumpTime = 0f;
        moveSpeed = bounceSpeed;

        if (attackStopTime < 0f && !flight.flightEnable) {
            animator.SetBool(jumpHash, isJumping);
        }
        // A fixed bounce sets speed to 1 or -1 from the sign of the bounce direction's x.
        if (_fixed) {
            speed = Convert.ToInt32(_direction.x / Mathf.Abs(_direction.x));
        }
    }


    public void OnBounce(float _force)
    {
        // Straight up and not fixed, so speed is left to the caller.
        OnBounce(_force, Vector3.up, false);
    }

    void CastSmoke() {
        fallGroundEmitter.Emit(30);
    }

    public void MangetStart() {
        // ApplyMagnet then runs for the configured time, once per Update while the game is
        // running.
        magnetTime = playerConfig.magnetLastTime;
    }

    void ApplyMagnet() {
        magnetTime -= Time.deltaTime;
        if (magnetTime < 0f) return;

        // Each collider in the configured radius and layer mask gets OnMagnet every frame while
        // the magnet lasts.
        Collider[] cols = Physics.OverlapSphere(tr.position, playerConfig.magnetRadius, playerConfig.magnetLayer);
        if (cols.Length > 0) {
            for (int i = 0; i < cols.Length; i++) {
                cols[i].SendMessage("OnMagnet", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void ApplyAttack() {
        // A repeat call only extends the timer; the crossfade plays only when starting from idle.
        if(attackStopTime>0.0f)
        {
            attackStopTime = attackFadeTime;
        }
        else
        {
            animator.CrossFade(attackHash, 0.2f);
            attackStopTime = attackFadeTime;
        }
    }


    public void ApplyThrow() {
        // No throws during the double jump; with nuts, none until throwInterval has passed since the
        // last.
        if (secondJumpTime > 0f || !isCanJumpOrThrow()) {
            return;
        }

        // With no nuts left, the pay panel opens and the game is paused by setting the time scale
        // to 0. The nut is spent and the projectile spawned later, in HandleThrow.
        if (TmpRecordMgr.Instance.playerStat.NutCount <= 0) {
            UIManager.instance.ShowPanel("nut_pay_panel");
            Time.timeScale = 0f;
        } else if (throwCD <= 0f) {
            isInThrow = true;

            animator.SetTrigger(throwHash);

            // Gun roles cancel any jump and cut straight into the throw state.
            if (isUseGun) {
                isJumping = false;
                animator.SetBool(jumpHash, isJumping);
                animator.CrossFade(throwNameHash, 0.01f);
            }
        }
    }

    public void HandleThrow() {
        // Spends one nut, restarts the cooldown and refreshes the UI before spawning.
        throwCD = throwInterval;
        TmpRecordMgr.Instance.playerStat.NutCount--;
        TmpRecordMgr.Instance.AddCostItem(7, 1);
        PlayPanel.self.UpdateUI();
        animator.ResetTrigger(throwHash);

        Vector3 shift = throwShift;
        // Offsets and velocity are mirrored by direction. Facing left with throwShift (1,2,0), the
        // projectile spawns at position + (-1,2,0) and is turned 180 degrees.
        shift.x *= direction;
        GameObject go = (GameObject)Instantiate(throwPrefab, transform.position + shift, throwPrefab.transform.rotation);
        if (direction < 0) {
            go.transform.eulerAngles += new Vector3(0, 180, 0);
        }

        if (isUseGun && gun != null && gun.activeSelf) {
            ParticleSystem gunParticle = gun.GetComponentInChildren<ParticleSystem>();
            if (gunParticle != null) {
                gunParticle.Play(true);
            }
        }

        // Only a non-kinematic projectile gets launched and makes the throw sound.
        if (null != go.rigidbody && !go.rigidbody.isKinematic) {
            Vector3 velocity = throwDirection * throwForce;
            velocity.x *= direction;
            go.rigidbody.velocity = velocity;
            GameTools.PlayEff(audio, throwSound);
        }
    }

    public void ApplyStep() {
        GameObject go = (GameObject)Instantiate(stepEffect, transform.position, Quaternion.identity);
        go.SetActive(true);
    }

    public void FlightEnable() {
        // The guard keeps the 90 degree skin turn from stacking; FlightOver undoes exactly one
        // turn and shows the throw button again.
        if (flight.flightEnable) return;

        flight.flightEnable = true;
        animator.SetBool(flightHash, true);
        animator.CrossFade(flightNameHash, 0.1f);
        roleSkin.transform.eulerAngles += new Vector3(0, 90, 0);
		PlayPanel.self.throwButton.SetActive(false);
    }

    public void FlightOver() {
        if (!flight.flightEnable) return;

        flight.flightEnable = false;
        animator.SetBool(flightHash, false);
        roleSkin.transform.eulerAngles -= new Vector3(0, 90, 0);
		PlayPanel.self.throwButton.SetActive(true);
    }

    public void OnHeal(int heal) {
        // The sum is clamped here and again by the HP setter, between 0 and the current maximum.
        HP = Mathf.Clamp(hp + heal, 0, GetMaxHp());
    }

    void OnExplode() {
        if (invincibleStopTime > 0f) {
            return;
        }

        OnHurt();
    }

    public void OnHurt() {
        // Ignored when dead, after mission completion, while invincible, or during a rightward
        // slide.
        if (isXiongdaDead || GameState.state == eGameState.mission_complete ||
            invincibleStopTime > 0f || slideStopTime > 0f) {
            return;
        }
        // With more than one HP the player loses one and gets invincibility and flashing for the
        // configured time. With 25 as hpRevertChance, 25 of the 100 possible rolls refund the
        // point.
        if (HP > 1) {
            HP--;
            invincibleStopTime = playerConfig.invincibleFadeTime;
            injureTime = invincibleStopTime;

            GameTools.PlayEff(audio, bearHurtSound);

            if(petHpRevert)
            {
                System.Random ro = new System.Random();
                int randomNumber = ro.Next(0,100);
                if(randomNumber >= 0 && randomNumber < hpRevertChance )
                {
                    HP++;
                }
            }
        } else {
            // The last point of HP kills the player.
            HP--;
            PlayerDead();
        }
        PlayPanel.self.UpdateBlood(true);
    }

    /// <summary>
    /// Kills regardless of HP and invincibility, except after mission completion or when already
    /// dead.
    /// </summary>
    public void DirectDead() { 
        if (GameState.state == eGameState.mission_complete) {
            return;
        }            
            
        if (!isXiongdaDead) {
            PlayerDead();
        }
    }

    public void PlayerDead() {
        // Zeroing slide and speed before the death animation keeps the animator from blending
        // movement into it; the body is then made kinematic and loses its collider.
        animator.SetFloat(slideTimeHash, slideStopTime = 0f);
        animator.SetFloat(speedHash, Mathf.Abs(speed = 0f));
        isXiongdaDead = true;
        animator.SetTrigger(xiongdaDeadHash);
        animator.CrossFade(deadNameHash, 0.01f);
        rigidbody.isKinematic = true;
        collider.enabled = false;

        GameTools.PlayEff(audio, bearDeadSound);
        GameState.state = eGameState.dead;
    }

    public void GameComplete() {
        // The win pose always faces right, whatever the direction.
        animator.SetFloat(slideTimeHash, Mathf.Abs(slideStopTime = 0f));
        tr.rotation = Quaternion.Euler(0, 90f, 0);
        animator.SetTrigger(winHash);
        GameTools.PlayEff(audio, winSound);
    }

    public void Resurrect() {
        // Nothing happens without a resurrect point. Otherwise physics, position, HP and animation
        // are reset, five seconds of invincibility are given, and the state stays at init until
        // OnInitOver.
        if (ResurrectPoint.tr != null)
        {
            TutorialTrigger.RemoveAll();

            tr.parent = null;
            rigidbody.isKinematic = false;
            collider.enabled = true;
            tr.position = ResurrectPoint.tr.position;
            tr.rotation = Quaternion.Euler(0, 90f, 0);
            moveSpeed = Vector3.zero;
            speed = 0f;
            slideStopTime = 0f;
            invincibleStopTime = 5f;
            animator.SetFloat(slideTimeHash, slideStopTime);
            animator.SetFloat(speedHash, Mathf.Abs(speed));
            HP = GetMaxHp();
            isXiongdaDead = false;
            animator.SetTrigger(initHash);
            GameTools.PlayEff(audio, resurrectSound);
            GameState.state = eGameState.init;
            CameraControl.self.adjustments.z = -30;
            ResurrectPoint.current.ResetObject();
            TmpRecordMgr.Instance.ReliveCount++;
        }
    }

    public void OnInitOver() {
        // Moves the game into running and fires the one-shot start event before the running UI
        // appears.
        GameState.state = eGameState.running;
        if (gameStartOverEvent != null) {
            gameStartOverEvent();
            gameStartOverEvent = null;
        }
        UIManager.instance.ShowPanel("game_running");
        PlayPanel.self.initBtnEnable();
        CameraControl.self.adjustments.z = -47;
    }

    private void AdjustCollider(float targetHeight, float targetRadius) {
        // Height eases at 20 units/s and radius at 10 units/s; going from 2 to 3.6 in height takes
        // 0.08 s.
        currentColliderHeight = Mathf.MoveTowards(currentColliderHeight, targetHeight, Time.deltaTime * 20f);
        currentColliderRadius = Mathf.MoveTowards(currentColliderRadius, targetRadius, Time.deltaTime * 10f);
        if (playerCollider.radius == currentColliderRadius && playerCollider.height == currentColliderHeight) return;
        playerCollider.radius = currentColliderRadius;
        playerCollider.height = currentColliderHeight;
        Vector3 top = playerCollider.center;
        // Setting centre y to half the height keeps the capsule's bottom at the local origin as it
        // grows.
        top.y = currentColliderHeight / 2f;
        playerCollider.center = top;
    }

    public int HP {
        get {
            return hp;
        }
        set {
            // Every assignment is clamped between 0 and the maximum, read from config each time.
            hp = Mathf.Clamp(value, 0, GetMaxHp());
        }
    }

    public void LoadPet() {
        // Pet id 0 means no pet, and a level below 1 means the pet is not unlocked.
        if (Pet_Manager.GetCurPet() == 0) {
            return;
        }
        GameObject selfPet = null;
        int curPet = Pet_Manager.GetCurPet();
        int petLevel = Pet_Manager.GetPetLevel(curPet);
        if (petLevel < 1) {
            return;
        }
        switch (petLevel) {
            case 1:
                selfPet = (GameObject)Instantiate(petFbx[curPet - 1].level1);
                break;
            case 2:
                selfPet = (GameObject)Instantiate(petFbx[curPet - 1].level2);
                break;
            case 3:
                selfPet = (GameObject)Instantiate(petFbx[curPet - 1].level3);
                break;
        }
        pet = selfPet;
        // The pet is parented at petPosition and its local transform reset, so it starts exactly
        // on its anchor.
        selfPet.transform.parent = petPosition.transform;
        selfPet.SetActive(true);
        selfPet.transform.localRotation = Quaternion.identity;
        selfPet.transform.localScale = Vector3.one;
        selfPet.transform.localPosition = Vector3.zero;
    }

    public void petControl() {
        if (pet != null) {
            
            float PositionX = petPosition.transform.position.x - pet.transform.position.x;
            float PositionY = petPosition.transform.position.y - pet.transform.position.y;
            // Pet speed is distance / 0.4, truncated, with a floor of 22. A pet 12 units away
            // moves at 30 units/s; one 4 units away moves at 22.
            petSpeed = (int)(Mathf.Sqrt(PositionX * PositionX + PositionY * PositionY) / 0.4);
            if (petSpeed < 22) {
                petSpeed = 22;
            }
            // The pet follows the anchor in x and y but stays at z 3.
            pet.transform.position = Vector3.MoveTowards(pet.transform.position, new Vector3(petPosition.transform.position.x, petPosition.transform.position.y,3.0f), petSpeed * Time.deltaTime);

            if (petPosition.transform.position.x > (transform.position.x - 8.0f) || petPosition.transform.position.x < (transform.position.x + 8.0f)) {
                // The pet's rotation eases toward the anchor's rotation at a rate of 5 per second.
                pet.transform.rotation = Quaternion.Slerp(pet.transform.rotation, petPosition.transform.rotation, 5.0f * Time.deltaTime);
            }
        }
    }

    void OnEnable() {
        // Sound-effect volume follows the saved setting and later changes; OnDisable removes the
        // handler.
        GameRecordUtil.EffectEvent += OnEffectChange;
        audio.volume = GameRecordUtil.EffectVolumn;
    }

    private void OnEffectChange(float volume) {
        audio.volume = volume;
    }

    void OnDisable() {
        GameRecordUtil.EffectEvent -= OnEffectChange;
    }
}
