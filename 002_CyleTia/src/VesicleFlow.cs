/*
 * Slides the object along world x at a fixed speed between two bounds measured from its starting
 * position, jumping back to the start bound each time it passes the end bound. reverseFlow swaps
 * the direction. startDistance places the first frame part of the way along the path. Gizmos mark
 * both bounds and the starting point while the object is selected.
 */
using UnityEngine;

public class VesicleFlow : MonoBehaviour {
    public float maxX = 1f;
    public float minX = 1f;
    public float speed = 1f;
    public float startDistance = 0.5f;
    public bool reverseFlow;

    private Vector3 myPos;
    private Vector3 startPos;
    private Vector3 endPos;
    private Vector3 startOffsetPos;

	// Use this for initialization
	void Start () {
        myPos = transform.position;
        if (reverseFlow)
        {
            // minX is subtracted, so the path runs from x+maxX to x-minX;
            // minX acts as a distance, not a coordinate.
            startPos = new Vector3(myPos.x + maxX, myPos.y, myPos.z);
            endPos = new Vector3(myPos.x - minX, myPos.y, myPos.z);
            // startDistance is the fraction of the path already covered at the start. With maxX 1,
            // minX 1 and startDistance 0.5, the path is 2 long, so the object begins at x+1-1, its
            // original x.
            float length = Mathf.Abs(endPos.x - startPos.x) * startDistance;
            startOffsetPos = new Vector3(startPos.x - length, myPos.y, myPos.z);
        }
        else
        {
            endPos = new Vector3(myPos.x + maxX, myPos.y, myPos.z);
            startPos = new Vector3(myPos.x - minX, myPos.y, myPos.z);
            float length = Mathf.Abs(endPos.x - startPos.x) * startDistance;
            // With the defaults, startPos is x-1, and the object begins 1 further along at its
            // original x.
            startOffsetPos = new Vector3(startPos.x + length, myPos.y, myPos.z);
        }

        transform.position = startOffsetPos;
	}
	
	// Update is called once per frame
	void Update () {
        myPos = transform.position;

        if (reverseFlow)
        {
            // The object moves left until it reaches endPos.x and is then sent back to startPos,
            // not to the offset start.
            if (myPos.x > endPos.x)
            {
                transform.Translate(Vector3.left * speed * Time.deltaTime, Space.World);
            }
            else
            {
                ResetFlow();
            }
        }
        else
        {
            if (myPos.x < endPos.x)
            {
                transform.Translate(Vector3.right * speed * Time.deltaTime, Space.World);
            }
            else
            {
                ResetFlow();
            }
        }
	}

    private void ResetFlow()
    {
        // Later cycles begin at the full start bound; only the first cycle uses startOffsetPos.
        transform.position = startPos;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;
        // The markers are placed from the current transform, so during play they follow the moving
        // object. A Renderer is required for the sphere radius.
        Gizmos.DrawWireCube(new Vector3(transform.position.x - minX, transform.position.y, transform.position.z), Vector3.one);
        Gizmos.DrawWireSphere(new Vector3(transform.position.x - minX, transform.position.y, transform.position.z), GetComponent<Renderer>().bounds.extents.x);

        Gizmos.DrawWireCube(new Vector3(transform.position.x + maxX, transform.position.y, transform.position.z), Vector3.one);
        Gizmos.DrawWireSphere(new Vector3(transform.position.x + maxX, transform.position.y, transform.position.z), GetComponent<Renderer>().bounds.extents.x);

        Gizmos.DrawLine(new Vector3(transform.position.x + maxX, transform.position.y, transform.position.z), new Vector3(transform.position.x - minX, transform.position.y, transform.position.z));

        Gizmos.color = Color.white;
        // The white cube marks the starting point computed from minX, maxX and startDistance.
        if (reverseFlow)
        {
            float length = Mathf.Abs(transform.position.x + maxX - (transform.position.x - minX)) * startDistance;
            Gizmos.DrawWireCube(new Vector3(transform.position.x - minX + length, transform.position.y, transform.position.z), Vector3.one);
        }
        else
        {
            float length = Mathf.Abs(transform.position.x + maxX - (transform.position.x - minX)) * startDistance;
            Gizmos.DrawWireCube(new Vector3(transform.position.x + maxX - length, transform.position.y, transform.position.z), Vector3.one);
        }
    }
}
