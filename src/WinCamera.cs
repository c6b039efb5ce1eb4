/*
 * When enabled, disables the camera found through Camera.main and switches off vignet and bloom.
 * self tracks the most recently awakened instance.
 */
using UnityEngine;

public class WinCamera : MonoBehaviour {
    public static WinCamera self;
	
	public MonoBehaviour vignet;
	public MonoBehaviour bloom;//光

    void Awake() {
        self = this;
    }
	
	
	void OnEnable() {
		// Camera.main is looked up at this moment, so a different main camera would be the one
		// disabled.
		Camera.main.enabled = false;
		HandleCameraAction();
	}
	
	void OnDisable() {
	}
	
	private void HandleCameraAction() {
		vignet.enabled = false;
		bloom.enabled = false;
	}

}
