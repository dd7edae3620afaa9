using UnityEngine;

public class ParticleHalo : MonoBehaviour {
    // Update is called once per frame
    void Update() {
        if(Camera.main != null){
            // Keeps the halo turned to face the main camera each frame.
            transform.LookAt(Camera.main.transform);
        }
    }
}
