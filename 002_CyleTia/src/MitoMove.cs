/*
 * Drives a rigidbody along its local right axis at a speed whose sign is randomized on enable and
 * flipped on collisions. A coroutine picks a new small turn and a wait time every few seconds
 * while move is set. Update eases the per-frame rotation toward that turn.
 */
using UnityEngine;
using System.Collections;

public class MitoMove : MonoBehaviour {
    public bool move;
    public float speed;

    private float t;
    private float newRotation;
    private float lerpedRotation;
    private int waitTime;
    public bool reverseOnCollide = true;
    public float rotationIntensity = 1f;

	void OnEnable () {
        if (Random.Range(0, 2) == 1)
        {
            speed *= -1f;
        }
        StartCoroutine(ChangeDirection());
	}

    void FixedUpdate()
    {
        if (move && Time.timeScale != 0)
        {
            GetComponent<Rigidbody>().velocity = (transform.right * speed);
        }
    }

    void OnCollisionEnter()
    {
        if (reverseOnCollide)
        {
            speed *= -1f;
        }
    }

    void Update()
    {
        if (move && Time.timeScale != 0)
        {
            // t rises from 0 to 1 over waitTime seconds and is scaled by timeScale. The turn per
            // frame is newRotation divided by speed, so faster movement turns less per frame and a
            // negative speed turns the other way.
            t = Mathf.Clamp01((t + Time.deltaTime / waitTime) * Time.timeScale);
            lerpedRotation = Mathf.LerpAngle(0, newRotation / speed, t);
            transform.Rotate(Vector3.forward, lerpedRotation, Space.Self);
        }
    }

    IEnumerator ChangeDirection()
    {
        while (move)
        {
            t = 0f;
            newRotation = rotationIntensity * Random.Range(-0.5f, 0.5f);
            // The integer Random.Range gives 3, 4 or 5 seconds.
            waitTime = Random.Range(3, 6);
            yield return new WaitForSeconds(waitTime);
        }
    }
}
