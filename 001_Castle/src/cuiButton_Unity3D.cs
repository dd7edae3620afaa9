using Castle;
using Castle.Units;

using UnityEngine;
 
namespace Castle {
///\ingroup unity
///\note This was a test for how to render 2d windows in 3d
public class cuiButton_Unity3D : cuiButton_Unity, cuiAnchoredTextWindow {
    protected cuiTextMeshWindowAnchor_Unity3DOrtho anchor;
    
    //-----------------------
    // static "constructors"
    //-----------------------
    protected cuiButton_Unity3D(cuiWindow parent, string name)
        :   base(parent, name) {
        // The anchor is created only after the base constructor returns, so callbacks fired during
        // base construction see it null.
        anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
    }

    protected cuiButton_Unity3D(cuiWindow parent, string val, string name)
        :   base(parent, val, name) {
        anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
    }

    protected cuiButton_Unity3D(cuiWindow parent, dtTextInterface text,  string name)
        :   base(parent, text, name) {
        anchor = new cuiTextMeshWindowAnchor_Unity3DOrtho(this);
    }

    ///\name static construction functions
    ///\{
    static public cuiButton_Unity3D makeButton_Unity3D(cuiWindow parent) {
        return new cuiButton_Unity3D(parent, string.Empty);
    }

    /**
     * Construct a cuiButton.  Don't forget to call AddWindow to put it into 
     * the window heigharchy.
     * \param parent this window's requested parent
     * \param name this window's requested name
     */
    static public cuiButton_Unity3D makeButton_Unity3D(cuiWindow parent, string name) {
        return new cuiButton_Unity3D(parent, name);
    }

    static public cuiButton_Unity3D makeButton_Unity3D(cuiWindow parent, string val, string name) {
        return new cuiButton_Unity3D(parent, val, name);
    }

    static public cuiButton_Unity3D makeButton_Unity3D(cuiWindow parent, dtTextInterface text, string name) {
        return new cuiButton_Unity3D(parent, text, name);
    }
    ///\}

    protected override void drawThis() {
    }

    /**
     * Retrieve the unity type associated with this window: the type layouts name.
     */
    public override System.Type getUnityType() {
        return typeof(cuiButton);
    }
    
    public cuiAnchoredWindow Parent {
        get {
            if (parent is cuiAnchoredWindow)
                return (cuiAnchoredWindow)parent; 
            else return null;
        }
    }
    
    public cuiWindow getWindow() { return this; }
    
    public cuiWindowAnchor Anchor {
        get { return anchor; }
    }


    protected override void destroyThis() {
        base.destroyThis();
        // The base tears down first and the anchor after it.
        anchor.destroyAnchor();
    }

    //////////////////////////////
    // basic functionality
    //////////////////////////////
    
    // this -- or the base -- may get called in the constructor, so
    // don't rely solely on this function
    protected override void handle_OnWindowManagerChange(cuiWindowManager windowManager) {
        base.handle_OnWindowManagerChange(windowManager);
        
        // this gets set in reset before child creation, 
        // so may be null
        if (anchor != null)
            anchor.WindowManagerChange(this);
    }

    protected override void sendOnWindowOrderChange() {
        base.sendOnWindowOrderChange();
        if (anchor != null)
            anchor.DepthChange(this);
    }
    
    public override string Name { 
        get { return base.Name; }
        set { 
            base.Name = value; 
            
            // this gets set in reset before child creation, 
            // so may be null
            if (anchor != null)
                anchor.NameChange(this);
        }
    }
    
    public override bool WindowShow {
        get { return base.WindowShow; }
        set {
            base.WindowShow = value; 
            
            // this gets set in reset before child creation, so may be null
            if (anchor != null)
                anchor.updateWindowActiveRec(WindowShow);
        } 
    }
        
    public override bool Show {
        get { return base.Show; }
        set {
            // Anchor notifications fire only when visibility really changes.
            bool changed = show != value;
            
            if (changed) {
                base.Show = value;
            
                // this gets set in reset before child creation, so may be null
                if (anchor != null) {
                    anchor.ShowChange(this,show);
                    // The anchor gets the effective visibility, not just the value just set.
                    anchor.updateWindowActiveRec(WindowShow);
                }
            }
        }
    }
    
    protected override bool setRotation(float newRot) {    
        bool ret = base.setRotation(newRot);
        if (ret && anchor != null) {
            anchor.RotChange(this); 
        }
        return ret;
    }

    
    protected override bool updateWindowPos() {
        if (base.updateWindowPos()) {
            if (anchor != null) {
                anchor.PosChange(this); 
            }            
            return true;
        } else return false;
    }
    
    protected override bool updateWindowSize() {
        if (base.updateWindowSize()) {
            if (anchor != null) {
                anchor.SizeChange(this); 
            }            
            return true;
        } else return false;
    }

    protected override void handle_OnParentChange(cuiWindow self) {
        base.handle_OnParentChange(self);
        if (anchor != null) {
            anchor.ParentChange(self);
        }
    }
    

    public override Vector2i ChildScreenOffset {
        get {
            return base.ChildScreenOffset;
        }
        set { 
            base.ChildScreenOffset = value;
            // No null check here, so setting this before the anchor exists throws.
            anchor.PosChange(this);
        }
    }
        
} // cuiButton_Unity3D
} // namespace
/* vim: set autoindent noai: */
