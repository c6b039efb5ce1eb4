using UnityEngine;

/// <summary>
/// Moves toward the target that the boss sets with SetTarget when it throws, and explodes on
/// arrival.
/// </summary>
public class Boss04Meteorite : MonoBehaviour
{
    public float speed;

    Vector3 target;

    public GameObject explodeFx;

    void OnTriggerEnter(Collider col)
    {
        // The player is hurt only when the invincibility timer is below zero.
        if (col.gameObject == PlayerControl.self.gameObject && PlayerControl.self.invincibleStopTime < 0)
        {
            PlayerControl.self.OnHurt();
        }
    }

    void Update()
    {
        // MoveTowards lands exactly on the target, so the equality check below does fire.
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
        if (transform.position == target)
        {
            Instantiate(explodeFx, target, Quaternion.identity);
            Destroy(gameObject);
        }
    }

    public void SetTarget(Vector3 t) { target = t; }
}
