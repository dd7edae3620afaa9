/*
 * A color window carrying a locked flag and an OnSnap event whose observers receive this window
 * and a snappable draggable window. A static method registers its factory with cuiFactory under
 * the key cuiDropWindow. That factory builds the window, applies its attributes, attaches an
 * orthographic anchor and then gives the anchor the color texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle.Generics;

namespace Castle
{
    public class cuiDropWindow: cuiColorWindow_Unity3D
    {

        public bool locked;
        protected cuiDropWindow(cuiWindow parent, string name, string color = "") 
            :base(parent,name,color) 
        {
        }

        static cuiFactory.MakeWindowType _make=null;
        public static void registerFactoryMethod(){
            string key = "cuiDropWindow";
            // The delegate is created once and reused, so repeated registration passes the same
            // instance to cuiFactory.
            if(_make==null){
                _make = new cuiFactory.MakeWindowType(makeDropWindow);
            }
            cuiFactory.addMakeTypeFunction(key,_make);
        }
        public static cuiDropWindow makeDropWindow(string name="",List<cuiAttributePair> attributes=null,List<cuiWindowDataType> children=null,cuiWindow parent=null){
            cuiDropWindow ret = new cuiDropWindow(parent,name,string.Empty);
            // Attributes are applied first so that applyResourcePath below uses the color they
            // set, and null attributes become an empty list. The anchor must exist before
            // setTexture is called on it.
            ret.setWindowDataAttributes(attributes ?? new List<cuiAttributePair>());
            ret.anchor = new cuiTexturedWindowAnchor_Unity3DOrtho(ret, false);
            ret.applyResourcePath(ret.ColorResource);
            ret.anchor.setTexture(ret.getTexture());
            return ret;
        }
        public override System.Type getUnityType()
        {
            return typeof(cuiDropWindow);
        }
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> ret = base.getWindowDataAttributes();
            // Written as True or False and read back with Convert.ToBoolean, which throws on other
            // text. A later duplicate key wins.
            ret.Add(cuiFactory.makeAttr("locked", locked.ToString()));
            return ret;
        }
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            base.setWindowDataAttributes(attributes);
            cuiAttributePair currPair = null;
            for(int i = 0; i < attributes.Count; i++){
                currPair = attributes [i];
                if(currPair.Key=="locked"){
                    locked=Convert.ToBoolean(currPair.value);
                }
            }
        }

        public ObservableEvent<cuiDropWindow,cuiSnappableDraggableWindow> OnSnap = new ObservableEvent<cuiDropWindow, cuiSnappableDraggableWindow>();
    }
}
