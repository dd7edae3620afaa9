/*
 * Decides on each enable whether the lipid animates, optionally by a coin flip, and puts its
 * parent back at its local origin when it is disabled.
 */
using UnityEngine;
using System.Collections;

public class LipidMotion : MonoBehaviour {
    public bool playAnim;
    public Animation parentAnim;
    public bool fiftyFifty;

    void OnEnable()
    {
        if (fiftyFifty)
        {
            // The integer Random.Range excludes its upper bound, so num is 0 or 1 with equal odds.
            int num = Random.Range(0, 2);
            if (num == 1)
            {
                playAnim = false;
            }
            else
            {
                playAnim = true;
            }
        }

        if (playAnim)
        {
            StartCoroutine(RandomAnim());
        }
        else
        {
            StopAnim();
        }
    }

    void OnDisable()
    {
        // The parent's local position is zeroed, not this object's own.
        transform.parent.transform.localPosition = Vector3.zero;
    }

    IEnumerator RandomAnim()
    {
        yield return new WaitForSeconds(Random.Range(0f, 1f));
    }

    void StopAnim()
    {
    }
}
