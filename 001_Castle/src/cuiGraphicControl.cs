/*
 * Base for windows that display a resource named by a path, with a factory that chooses the
 * concrete window from that path: a colour string, a .png or .prefab extension, or the type of
 * object caResourcePool returns. Setting ResourcePath stores the raw text and hands the resolved
 * value to applyResourcePath, which subclasses override to load their resource.
 * ObstructInputEvents lets the control consume pointer and touch events inside its area.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Castle.Units;

using System.Xml.Serialization;

namespace Castle{
	public class cuiGraphicControl : cuiWindow, cuiGraphicControlInterface
	{
		private bool obstructInputEvents = false;
		
		//Assist attributes
		protected dtText resourcePath = dtText.makeText(string.Empty, string.Empty);
		
		
		//Constructor
		protected cuiGraphicControl(cuiWindow parent, string name)
			:base(parent, name){
		}
		
		//Factory
		public static cuiGraphicControl makeGraphicControl(cuiWindow parent, string pathToResource, string name = ""){
			
			//Check if its resource - utilize Text for this.
			dtText rPath = dtText.makeText(string.Empty, string.Empty);
			// The extension check and the loads below use rPath.Value rather than the raw
			// argument.
			rPath.RawValue = pathToResource;
			
			cuiGraphicControl returnVal = null;
			//Check if its a color
			if(dtFactory.tryMakeColor(pathToResource)){
				
				returnVal = cuiColorWindow.makeColorWindow(parent, pathToResource, name);
				
				return returnVal;
			}else {
				// GetExtension keeps the dot and the comparison is case-sensitive, so a path
				// ending in .PNG falls through to the type check below.
				string extension = System.IO.Path.GetExtension(rPath.Value);
				
				if(extension == ".png"){
					returnVal = Castle.cuiTexturedWindow.makeTexturedWindow(parent, rPath.Value, name);
				} else if(extension == ".prefab"){
					returnVal = Castle.cuiGameObjectWindow.makeGameObjectWindow(parent, rPath.Value, name);
				} else{
					// Any other extension is resolved by loading the object and checking its type;
					// a movie window is chosen only under UNITY3D for a path containing
					// StreamingAssets, and otherwise a plain control keeps the path.
					UnityEngine.Object obj = caResourcePool.withdraw< UnityEngine.Object >(rPath.Value, false, true);
					if(obj is Texture2D){
						returnVal = Castle.cuiTexturedWindow.makeTexturedWindow(parent, rPath.Value, name);
					} else if(obj is GameObject){
						returnVal = Castle.cuiGameObjectWindow.makeGameObjectWindow(parent, rPath.Value, name);
					}
					//videos
					else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D  && rPath.Value.Contains("StreamingAssets")){
						returnVal = Castle.cuiMovieTexturedWindow.makeMovieTexturedWindow(parent, rPath.Value, name);
					}else{
						returnVal = new cuiGraphicControl(parent, name);
						// Set on the field directly, so applyResourcePath is not called for this
						// plain control.
						returnVal.resourcePath.RawValue = pathToResource;
					}
				}
				
								
				return returnVal;
			}
		}
		
		protected virtual void applyResourcePath(string path){
		
		}
		
		public void setResourcePath(string path){
			ResourcePath = path;
		}
		
		
	    public string ResourcePath{
	        get{
	            return resourcePath.Value;
	        }set{
				// The raw text is kept and applyResourcePath receives the resolved Value; a
				// subclass reloads there every time the path is set, even to the same value.
				resourcePath.RawValue = value;
	            applyResourcePath(resourcePath.Value);
	        }
	    }
		
		/// <summary>
		/// A plain control exposes no loaded resource; subclasses return theirs.
		/// </summary>
		public virtual object Resource{
			get{
				return null;
			}
		}
		
		public virtual Vector2i getNativeSize(){
			
			return Size;
		}
		
		protected override void receiveMouseInput (cuiMouseEvent mouseEvent){
			
			// Only events not yet used that fall inside the control are consumed, and for the
			// mouse only presses and releases, so movement without a button change passes through.
			if(ObstructInputEvents && !mouseEvent.Used && containsScreenPos(mouseEvent.Pos)){
				if(mouseEvent.isAnyButton(cuiMouseEvent.MouseState.PRESS) || mouseEvent.isAnyButton(cuiMouseEvent.MouseState.RELEASE)){ 
					mouseEvent.use(); 				
				}
			}
			
		}
		
		protected override void receiveTouchInput(cuiTouchEvent touchEvent){
			// Any unused touch inside the control is consumed, whatever its phase.
			if(ObstructInputEvents && !touchEvent.Used && containsScreenPos(new Vector2i(touchEvent.Pos))){
					touchEvent.use();
			}
		}
		
		//Use for TypeOf
		public override System.Type getUnityType(){
			return typeof(cuiGraphicControl);
		}
		
		public bool ObstructInputEvents { get { return obstructInputEvents; } set { obstructInputEvents = value; } }
		
		public override List<cuiAttributePair>  getWindowDataAttributes(){
			List<cuiAttributePair> attribs = base.getWindowDataAttributes();
			
			// An empty path is left out of the saved attributes.
			if(ResourcePath != string.Empty) attribs.Add(cuiFactory.makeResourcePathAttr(ResourcePath));
			attribs.Add(cuiFactory.makeAttr("ObstructInputEvents", ObstructInputEvents.ToString()));
				
			return attribs;
		}
		
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes){
			base.setWindowDataAttributes (attributes);
			
			cuiAttributePair tuple = null;
			for(int i = 0; i < attributes.Count; ++i){
				tuple = attributes[i];
				switch(tuple.Key){
				
					case "ResourcePath":
					string val = tuple.value;
						setResourcePath(val);
						break;
					
					//Static Setters
					case "ObstructInputEvents":
						ObstructInputEvents = bool.Parse(tuple.value);
						break;
						
					default:
						break;
				}
			}
		}

	}
}
