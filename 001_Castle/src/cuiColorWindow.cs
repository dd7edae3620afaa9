/*
 * A textured window whose resource is a color string instead of an image path. The color is stored
 * in ResourcePath and turned back into a Color on each read. The factories always build the
 * Unity3D subclass. Loading from window data holds back applying the resource until every
 * attribute has been read.
 */
using Castle.Units;
using System.Collections.Generic;
using Castle;

namespace Castle
{
    /// <summary>
    /// This window holds a single color as resource.
    /// </summary>
	 public class cuiColorWindow : cuiTexturedWindow
    {
        protected bool delayApplyResource = false;

        protected cuiColorWindow(cuiWindow parent, string name,string color = "") 
			: base(parent, name,string.Empty) {
            // Alpha is enabled only when the initial string is exactly eight characters long, so
            // the empty default leaves it off.
            this.enableAlpha = color.Length == 8;
            ResourcePath = color;
        }

        public static cuiColorWindow makeColorWindow(cuiWindow parent){
            cuiColorWindow ret = null;
            ret = cuiColorWindow_Unity3D.makeColorWindow_Unity3D(parent,string.Empty,string.Empty);
            return ret;
        }
        public static cuiColorWindow makeColorWindow(cuiWindow parent,string color,string name=""){
            cuiColorWindow ret = null;
            ret = cuiColorWindow_Unity3D.makeColorWindow_Unity3D(parent,color,name);
            return ret;
        }
        #region Methods
        //Hides the Conversion of the color to a string.
        public void setColor(UnityEngine.Color color){
            // Converts the color to a hex string first, so setting by Color and setting by string
            // both end up in the same resource path.
            setResourcePath (ColorToHex(color));
        }
        public void setColor(string color){
            setResourcePath (color);
        }
        #endregion

        #region Fields and Property Values
        public string ColorResource{
			get{
				return ResourcePath;
			}
			set{
				
					setResourcePath (value);
				
			}
		}
			
		public UnityEngine.Color Color {
			get{
				// Parsed from ResourcePath through dtFactory.makeColor on every read, so no Color
				// value is cached.
				return dtFactory.makeColor(ResourcePath);
			}
			set{
				
				setColor(value);
			}
		}
		public string ColorToHex(UnityEngine.Color color)
		{
			// Each channel is scaled by 255 and then truncated by the int cast. For example, r=1,
			// g=0.5, b=0, a=1 gives 255, 127, 0 and 255, which becomes the string #FF7F00FF.
			return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", (int)((color.r * 255)),
                                                       (int)((color.g * 255)),
                                                       (int)((color.b * 255)),
                                                       (int)((color.a * 255)));
		}

        #endregion

        #region cuiDataWindow
        public override Vector2i getNativeSize()
        {
            // A color has no pixel size of its own, so the window's current Size is reported as
            // the native size.
            return Size;
        }
        #region cuiDataWindow Interface
        public override List<cuiAttributePair> getWindowDataAttributes()
        {
            List<cuiAttributePair> ret = base.getWindowDataAttributes();
            return ret;
        }
        public override void setWindowDataAttributes(List<cuiAttributePair> attributes)
        {
            //since no image has been assigned, update the color when it can be converted to a texture.
            delayApplyResource = true;
            base.setWindowDataAttributes(attributes);
            cuiAttributePair currPair = null;
            for(int i = 0; i < attributes.Count;i++){
                currPair = attributes [i];
                switch (currPair.Key) {
                    case "Color":
					// Assigns the property directly instead of calling setResourcePath. The single
					// applyResourcePath call after the loop applies whichever Color entry came
					// last.
					ResourcePath = currPair.Value;
                        break;
                    default:
                        break;
                }
                
            }
            // Lowered before applyResourcePath, which then runs once with the final path.
            delayApplyResource = false;
            applyResourcePath (ResourcePath);
        }
        #endregion

        #endregion
    }
 }
