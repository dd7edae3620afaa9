/*
 * Each frame, writes the public mainColorVector into the material's _Color whenever the material's
 * current color differs, so whatever sets that field drives the color.
 */
using UnityEngine;

public class ColorAnimationChannel : MonoBehaviour {

    public Vector4 mainColorVector;
    public Material material;
    private MeshRenderer meshRenderer;
    // Use this for initialization
    void Start () {
        meshRenderer = GetComponent<MeshRenderer>();
        if (meshRenderer != null) {
            material = meshRenderer.material;
        }
        // Seeding the vector from the material's own color means the first Update finds no
        // difference and leaves the color alone.
        mainColorVector = new Vector4(material.color.r, material.color.g, material.color.b, material.color.a);
	}
	
	// Update is called once per frame
	public void Update () {
        if (null != material)
        {
            Vector4 updateColor = new Vector4(material.color.r, material.color.g, material.color.b, material.color.a);
            // Vector4.Equals compares the components exactly, so any change to the field triggers
            // a write.
            if (!mainColorVector.Equals(updateColor))
            {
                material.SetColor("_Color", mainColorVector);
            }
        }
    }
}
