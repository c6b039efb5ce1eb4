/*
 * Carries Boss07 up from 50 units below a spot, has it attack and throw a fireball, then lowers it
 * again. Boss07Spot starts this sequence through Appear.
 */
using UnityEngine;
using System.Collections;

public class Boss07Platform : MonoBehaviour
{
    Boss07 boss07;
    GameObject boss;

    public float upDownSpeed = 50f;
    public float stayTime = 2f;
    public float fireBallDelay = 1f;

    private void Awake()
    {
        boss = transform.GetChild(0).gameObject;
        // The boss root is taken as the first child, and Boss07 as its child named "boss 07".
        boss07 = boss.transform.FindChild("boss 07").GetComponent<Boss07>();
    }

    public void Appear(Transform spotTrans, int dir)
    {
        StartCoroutine(ExeAppear(spotTrans, dir));
    }

    IEnumerator ExeAppear(Transform spotTrans, int dir)
    {
        if (boss07.att.hp <= 0)
        {
            yield break;
        }
        boss.SetActive(true);
        boss07.SetDir(dir);
        // With upDownSpeed 50, the 50-unit rise takes 1 s.
        Vector3 target = spotTrans.position + Vector3.down * 50f;
        transform.position = target;
        while (transform.position != spotTrans.position)
        {
            transform.position = Vector3.MoveTowards(transform.position, spotTrans.position, upDownSpeed * Time.deltaTime);
            yield return 1;
        }
        boss07.Appear(spotTrans);
        yield return new WaitForSeconds(fireBallDelay);
        boss07.ThrowFireBall();
        yield return new WaitForSeconds(stayTime);
        while (transform.position != target)
        {
            transform.position = Vector3.MoveTowards(transform.position, target, upDownSpeed * Time.deltaTime);
            yield return 1;
        }
        // A boss that died during the visit stays active, so BossBase.FixedUpdate can still run
        // its death sequence.
        if (boss07.att.hp > 0)
        {
            boss.SetActive(false);
        }
    }
}
