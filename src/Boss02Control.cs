/*
 * Loops a hazard between random spots. It drops from upHeight onto a spot, sways between two
 * rotations for downStayTime, rises back, waits upStayTime, and then starts over at a new spot.
 */
using UnityEngine;
using System.Collections;

public class Boss02Control : MonoBehaviour
{
    public Vector3 rotateFrom;
    public Vector3 rotateTo;
    public float rotateSpeed;
    Vector3 currentRotate;

    public float upDownSpeed;
    public float downStayTime;
    public float upStayTime;
    public float upHeight;

    public Transform[] spots;
    Transform currentSpot;

    bool doRotate;

    private void Awake()
    {
        SetState();
    }

    void SetState()
    {
        // Range with int bounds excludes the upper bound, so every index in spots can be picked.
        currentSpot = spots[Random.Range(0, spots.Length)];
        Vector3 pos = currentSpot.position;
        // upHeight is an absolute world y, not an offset above the spot.
        pos.y = upHeight;
        transform.position = pos;
        transform.localEulerAngles = Vector3.zero;

        StartCoroutine(ExeLogic());
    }

    IEnumerator ExeLogic()
    {
        while (transform.position != currentSpot.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, currentSpot.position, upDownSpeed * Time.deltaTime);
            yield return 1;
        }
        float timer = 0f;
        while (timer < downStayTime)
        {
            // At timer 0, |sin(1.57)| is about 1, so the sway starts at rotateTo, swings to
            // rotateFrom and back with period pi/rotateSpeed.
            transform.localEulerAngles = Vector3.Lerp(rotateFrom, rotateTo, Mathf.Abs(Mathf.Sin(1.57f + timer * rotateSpeed)));
            timer += Time.deltaTime;
            yield return 1;
        }
        
        while (transform.position.y < upHeight)
        {
            // The rise follows the object's own up axis, which still carries the last sway
            // rotation; SetState then resets the rotation.
            transform.position += transform.up * upDownSpeed * Time.deltaTime;
            yield return 1;
        }
        yield return new WaitForSeconds(upStayTime);
        // Starts a fresh coroutine for the next cycle; this one ends right after.
        SetState();
    }
}
