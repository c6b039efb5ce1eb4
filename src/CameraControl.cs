/*
 * Moves the camera toward a target transform every LateUpdate, choosing one of three modes. A
 * target other than the player gets a damped follow. If backToPlayer is set, the camera glides
 * back to the player at a capped speed and re-shows the play panel when it arrives. Otherwise the
 * player is followed with a horizontal dead zone, or with a plain lerp while flying.
 * targetPosition is the anchor these modes share, and OnGround and OnEntranceFinished also change
 * it. target is null until SetTarget or ChangeTarget runs, and until then no update moves the
 * camera.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance.
    /// </summary>
    public static CameraControl self;

    Transform target;
    public Vector3 adjustments; // offset on player
    public float maxMoveDistance;
    public float limitY;
    public float xDamping;
    public float yDamping;
	
    /// <summary>
    /// Anchor point without the adjustments offset; the lerps aim at targetPosition + adjustments.
    /// </summary>
    Vector3 targetPosition; 	// just follow player's x, y axis position
    Vector3 wantedPosition;
    float yDis;
    float yMovement;
    Transform tr;

    /////////////////
    [HideInNormalInspector]
    public bool doFollow;		// Whether to follow the target.
	
	[HideInNormalInspector]
	public bool backToPlayer;
	
	public MonoBehaviour vignet;
	public MonoBehaviour bloom;
	
    //inner limit width
    public float fixInnerW;
	
	public GameObject Star;
    void Awake() {
        self = this;
        tr = transform;
        doFollow = true;
        InitPlayer.initPlayer();//主角的初始化操作，放在主摄像机中执行
    }
    void OnDestroy() {

    }

    /// <summary>
    /// Snaps the camera and the anchor at once; ChangeTarget swaps only the transform.
    /// </summary>
    public void SetTarget(GameObject obj) {
        target = obj.transform;
        targetPosition = target.position;
        tr.position = target.position + adjustments;
    }

    /// <summary>
    /// 在所有的 Update() 方法,和 animations 执行之后才被调用.
    /// If you need to get the position of another object after you move it, be sure to do it in LateUpdate to get its accurate position.
    /// </summary>
    void LateUpdate() {
        UpdateCameraPosition();
    }

    void UpdateCameraPosition() {
        // In any of these cases the camera stays exactly where it is for this frame.
        if (target == null || GameState.state == eGameState.dead || GameState.state == eGameState.mission_complete || !doFollow) return;
		if (target != PlayerControl.self.transform) {
	        targetPosition = target.position;
	        yDis = target.position.y - tr.position.y;
	        if (Mathf.Abs(yDis) > limitY) {
	            // Closes the gap down to exactly limitY: with limitY 2 and yDis 5, yMovement is 3
	            // and the camera jumps up 3, leaving 2; yDis -5 gives -3.
	            yMovement = yDis - Mathf.Sign(yDis) * limitY;
	            targetPosition.y += yMovement;
	            tr.position += Vector3.up * yMovement;
	        }
	        // x is overwritten on the next line, so the damping only smooths y and z while x locks
	        // to the target.
	        wantedPosition = Vector3.Lerp(tr.position, targetPosition + adjustments, xDamping * Time.deltaTime);
	        wantedPosition.x = targetPosition.x;
	        tr.position = wantedPosition;
		} else if (backToPlayer) {

			targetPosition = target.position;

			wantedPosition = Vector3.Lerp(tr.position, targetPosition + adjustments, xDamping * Time.deltaTime);
	        wantedPosition.x = targetPosition.x;
	        // MoveTowards moves at most maxMoveDistance units per second and returns the goal
	        // exactly once within reach, which lets the equality test below end the glide.
	        tr.position = Vector3.MoveTowards(tr.position, wantedPosition, maxMoveDistance * Time.deltaTime);
			if (tr.position == wantedPosition) {
				backToPlayer = false;
				PlayPanel.self.gameObject.SetActive(true);
			}
		} else {
            var flight = PlayerControl.self.flight;
            if (flight.flightEnable) {
                UpdateFlightPosition();
            } else {
                UpdatePosition();
            }
        }
    }

    void UpdatePosition() {
        // Dead zone of half-width fixInnerW: with fixInnerW 1 and anchor x 10, a player at 10.8
        // moves nothing, and a player at 11.5 drags the anchor to 10.5.
        if (target.position.x < targetPosition.x - fixInnerW) {

            targetPosition.x = target.position.x + fixInnerW;
        } else if (target.position.x > targetPosition.x + fixInnerW) {

            targetPosition.x = target.position.x - fixInnerW;
        }
        yDis = target.position.y - tr.position.y;
        if (Mathf.Abs(yDis) > limitY) {
            yMovement = yDis - Mathf.Sign(yDis) * limitY;
            targetPosition.y += yMovement;
            tr.position += Vector3.up * yMovement;
        }
        wantedPosition = Vector3.Lerp(tr.position, targetPosition + adjustments, xDamping * Time.deltaTime);
        wantedPosition.x = targetPosition.x;
        tr.position = wantedPosition;
    }


    void UpdateFlightPosition() {
        // Flight lerps every axis, x included, with no dead zone and no limitY snap.
        wantedPosition = Vector3.Lerp(tr.position, target.position + adjustments, xDamping * Time.deltaTime);
        tr.position = wantedPosition;       
    }

    /// <summary>
    /// Only the anchor's y changes; the camera then eases toward it through the lerp in
    /// UpdatePosition.
    /// </summary>
    public void OnGround(float _yAxis) {
        targetPosition.y = _yAxis;
    }


    /// <summary>
    /// 进场动画结束时.
    /// </summary>
    public void OnEntranceFinished(){
        // The anchor takes the camera's current position with z zeroed, so adjustments alone sets
        // the depth of later lerp goals.
        targetPosition = tr.position;
        targetPosition.z = 0;
        doFollow = true;
    }
	
	void OnEnable() {
		HandleCameraAction();
	}
	
	void OnDisable() {
	}
	
	private void HandleCameraAction() {
		// Both behaviours must be assigned, because OnEnable dereferences them.
		vignet.enabled = false;
		bloom.enabled = false;
	}

    public void ChangeTarget(GameObject go) {
        // The anchor is left stale; the next frame picks its branch by comparing the new target
        // with the player.
        target = go.transform;
    }
}
