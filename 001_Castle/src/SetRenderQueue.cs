/*
 * Applies one render queue value to every material on this object's renderer: 3000 plus
 * hideQueueDepth, in Awake, in Start and whenever HideQueueDepth is set. queueDepth keeps the last
 * value applied, and refreshRenderQueue reapplies it.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]

public class SetRenderQueue : MonoBehaviour
{
    public int hideQueueDepth = 0;
    public int HideQueueDepth
    {
        set
        {
            hideQueueDepth = value;
            // Example: a depth of 5 gives queue 3005.
            setRenderQueue(3000 + hideQueueDepth);
        }
    }
    public int queueDepth = 0;

    protected void Awake()
    {
        
        setRenderQueue(3000 + hideQueueDepth);
    }

    protected void Start()
    {
        setRenderQueue(3000 + hideQueueDepth);
    }

    public void refreshRenderQueue()
    {
        setRenderQueue(queueDepth);
    }

    private void setRenderQueue(int depth)
    {
        queueDepth = depth;
        if (GetComponent<Renderer>()!=null)
        {

            // Outside play mode, the shared materials are copied before the queue is changed, so
            // the material assets keep their own queue. Null slots stay null in the new list.
            if (!Application.isPlaying)
            {
                var matlist = GetComponent<Renderer>().sharedMaterials;
                Material[] newMatList = new Material[matlist.Length];
                for (int i = 0; i < matlist.Length; ++i)
                {
                    if (matlist[i] != null)
                    {
                        Material mat = Instantiate(matlist[i]);
                        mat.renderQueue = depth;
                        newMatList[i] = mat;
                    }
                }
                GetComponent<Renderer>().materials = newMatList;
            }
            else
            {
                // In play mode, the renderer's materials property returns per-object copies, which
                // are changed in place.
                var matlist = GetComponent<Renderer>().materials;
                for (int i = 0; i < matlist.Length; ++i)
                {
                    if (matlist[i] != null)
                    {
                        matlist[i].renderQueue = depth;
                    }
                }
            }
        }
    }


}
