/*
 * Editor-assigned list of mesh windows. getMeshWindows_UnityMono returns a new list holding them
 * plus, when SearchAllChildren is set, every mesh window component beneath each entry, with each
 * component appearing once.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

namespace Castle
{
public class cuiMeshWindowParent_UnityMono : MonoBehaviour {

    public cuiMeshWindow_UnityMono[] MeshWindows;
    public bool SearchAllChildren = true;

    public List<cuiMeshWindow_UnityMono> getMeshWindows_UnityMono()
    {
        List<cuiMeshWindow_UnityMono> returnList = new List<cuiMeshWindow_UnityMono>(MeshWindows);
        if (SearchAllChildren)
        {
            for (int i = 0; i < MeshWindows.Length; ++i)
            {
                // GetComponentsInChildren includes the entry itself; the Contains check drops it
                // along with any repeats.
                cuiMeshWindow_UnityMono[] children = MeshWindows[i].gameObject.GetComponentsInChildren<cuiMeshWindow_UnityMono>();
                for (int j = 0; j < children.Length; ++j)
                {
                    if (returnList.Contains(children[j]) == false)
                    {
                        returnList.Add(children[j]);
                    }
                }
            }
        }
        return returnList;
    }
}

}
