using System;

// unity stuff
using UnityEngine;

using Castle;
using Castle.Units;
 
namespace Castle {
///\ingroup unity
public class cuiTexturedWindow_Unity : cuiTexturedWindow {

    protected UnityEngine.Texture mainTexture;

    //-----------------------
    // static "constructors"
    //-----------------------
    /**
     * Construct a cuiTexturedWindow.  Don't forget to call AddWindow to put it
     * into the window heigharchy.
     * \param parent this window's requested parent
     * \param name this window's requested name
     */
    protected cuiTexturedWindow_Unity(cuiWindow parent, string name, string path)
    :   base(parent, name, path){}

    /**
     * Construct a cuiTexturedWindow.  Don't forget to call AddWindow to put it
     * into the window heigharchy.
     * \param parent this window's requested parent
     * \param texture the object to render
     * \param name this window's requested name
     */
    protected cuiTexturedWindow_Unity(cuiWindow parent, Texture texture, string name, string path="")
    :   base(parent, name, path) {
        if (texture != null) {
            // With no explicit path the texture's own name becomes the resource path, which is
            // then withdrawn from the pool.
            if (path==string.Empty) applyResourcePath(texture.name);
            else applyResourcePath(path);
            if (mainTexture == null) mainTexture = texture;
            // Window size starts at the texture's pixel size.
            Size=new Vector2i(texture.width, texture.height);
        }
    }
    
    ///\name static construction functions
    ///\{
    /**
     * Typical construction function; see constructors.
     */
    static public cuiTexturedWindow_Unity makeTexturedWindow_Unity(cuiWindow parent, string name="") {
        cuiTexturedWindow_Unity newWin = new cuiTexturedWindow_Unity(parent, name, string.Empty);
        return newWin;
    }

    /**
     * Typical construction function; see constructors.
     */
    static public cuiTexturedWindow_Unity makeTexturedWindow_Unity(cuiWindow parent,
     UnityEngine.Texture texture, string name="") {
        cuiTexturedWindow_Unity newWin = new cuiTexturedWindow_Unity(parent, texture, name, string.Empty);
        return newWin;
    }
    
    /**
     * Typical construction function; see constructors.
     */
    static public cuiTexturedWindow_Unity makeTexturedWindow_Unity(cuiWindow parent,
     string texturePath, string name) {
        cuiTexturedWindow_Unity newWin = new cuiTexturedWindow_Unity(parent, name, texturePath);
        return newWin;
    }

    protected override void destroyThis() {
        if (mainTexture != null)
            caResourcePool.deposit<UnityEngine.Texture>(ref mainTexture);
        mainTexture=null;
        base.destroyThis();
    }

    protected override void drawThis() {
        if (texture != null) {
            GUI.DrawTexture(getRect(), texture);
        } else {
            GUI.Box(getRect(), "Missing Texture");
        }
    }
    
    protected override void applyResourcePath(string path) {
        if (mainTexture != null) 
            caResourcePool.deposit<UnityEngine.Texture>(ref mainTexture);

        if (path != string.Empty) {
            mainTexture =  caResourcePool.withdraw<UnityEngine.Texture>(path, true, true);
            if (mainTexture==null)
                Debug.Log("cuiTexturedWindow.setResourcePath: texture not found. "+path);
        }
        distributeOnChangeTexture();
    }

    public override void setTexture(UnityEngine.Texture texture) {
        // applyResourcePath releases the held texture and withdraws by name, so a pooled copy
        // replaces the one passed in; otherwise the passed texture is kept.
        if (texture == null) applyResourcePath(string.Empty);
        if (texture != null) {
            applyResourcePath(texture.name);
            if (mainTexture == null) mainTexture = texture;
            Size=new Vector2i(texture.width, texture.height); 
        }
        distributeOnChangeTexture();
    }

    public override System.Object Resource {
        get { return mainTexture; }
    }

    //----------------------
    // size computations
    //----------------------
    public override Vector2i getNativeSize() {
        if (texture != null) 
            return new Vector2i(texture.width, texture.height);
        else return base.getNativeSize();
    }

    public override Vector2i getRenderSize() {
        Vector2i retSize = getNativeSize();
        Vector2i mySize = this.Size;
        
        // NONE keeps the window size; the other modes keep one side and scale the other to the
        // native aspect ratio.
        if (Fit==FitStyle.NONE) 
        {
        } else if (Fit==cuiTexturedWindow.FitStyle.CONSTRAIN_BY_HEIGHT) {
            // E.g. native 200x100 in a 50-high window scales by 0.5 to 100x50; a zero native
            // height divides by zero.
            float scale=(float)mySize.y/(float)retSize.y;
            mySize.x = (int)(retSize.x*scale);
        } else if (Fit==cuiTexturedWindow.FitStyle.CONSTRAIN_BY_WIDTH) {
            float scale=(float)mySize.x/(float)retSize.x;
            mySize.y = (int)(retSize.y*scale);
        }
        
        return mySize;
    }
    
    protected Rect getRect() {
        Vector2i pos=getScreenPos();
        Vector2i size=getRenderSize();
        Rect retRect=
            new Rect(((float)pos.x), ((float)pos.y), 
                    ((float)size.x), ((float)size.y));
        return retRect;
    } 
    
    protected Texture texture {
        get { return mainTexture; }
    }

    public Texture getTexture() { return texture; }
    
    public bool getFlipHorizontal() { return flipHor;}
    public bool getFlipVertical() { return flipVert;}

    public override System.Type getUnityType() {
        return typeof(cuiTexturedWindow);
    }

} // cuiTexturedWindow
} // namespace
/* vim: set autoindent noai: */
