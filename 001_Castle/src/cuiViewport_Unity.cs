using Castle;
using Castle.Units;
// Unity dependent 
using UnityEngine;

namespace Castle {
///\ingroup unity
public class cuiViewport_Unity: cuiViewport {
    
    //-----------------
    // construction
    //-----------------
    public cuiViewport_Unity():
     base((cuiWindowManager) null) {
    }
    
    /**
     In this case, I am going to assume:
     (1) that our main window contains resolution, 
     and (2) that child windows will either not want children,
     or will assume resolution.
    */
    public cuiViewport_Unity(cuiWindowManager mgr)
    :   base(mgr) {
    }
    
    //-----------------
    // functions
    //-----------------
    /**
    Called at top of windowmanager::draw.  I don't know to apply the calculated
    scaling within the draw() function itself, so this code MUST be called
    at the top of your draw callback function (static override void
    OnCustomControls())
    */
    public override void preDraw()  
    {
        // Only the scale varies; the GUI origin stays at the screen corner.
        const float x = 0.0f;
        const float y = 0.0f;
        const float z = 0.0f;

        Vector3 pos = new Vector3(x,y,z);
        Quaternion rot = Quaternion.identity;
        // Maps design resolution to the screen, e.g. 1920 wide drawn at 960 gives 0.5
        // horizontally.
        Vector3 scale = new Vector3( (float)screenSize.x/(float)resolution.x,
                                     (float)screenSize.y/(float)resolution.y , 1.0f);
        // Apply offset
        GUI.matrix = Matrix4x4.TRS(pos, rot, scale);
    }
}

} // namespace

/* vim: set autoindent noai: */
