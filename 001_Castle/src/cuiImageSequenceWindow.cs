/*
 * Plays a flipbook of one child cuiTexturedWindow per frame and shows only the frame that matches
 * the current time. Time advances in updateCurrentTime from the window manager's elapsed time. The
 * CurrentTime and CurrentFrame setters convert between seconds and frame index through Framerate
 * and keep only the current frame visible. TimeLength ties the three together as FrameCount /
 * Framerate. Frames are saved as a FrameList attribute rather than as child window data.
 */
using UnityEngine;
using System.Collections.Generic;
using Castle.Units;

using System.Xml.Serialization;

namespace Castle{
	public class cuiImageSequenceWindow : cuiAnimatedTexturedWindow{
		
		protected float currentTime = 0.0f;
		/// <summary>
		/// Frames in play order; each one is also a subwindow of this window.
		/// </summary>
		protected List<cuiTexturedWindow> sequence = new List<cuiTexturedWindow>();
		protected float fps = 1f;
		
		protected cuiImageSequenceWindow(cuiWindow parent, string name)
			:base(parent, name){
			
			// Starts stopped at time zero; the update handler subscribed here advances time only
			// while the state is PLAYING.
			stop();
			OnUpdateEvent += updateCurrentTime;
		}
		
		public static cuiImageSequenceWindow makeImageSequenceWindow(cuiWindow parent, string name, List<string> framePathList = null){
			
			cuiImageSequenceWindow returnVal = null;
			if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY){
				returnVal = new cuiImageSequenceWindow(parent, name);
			}else if(Defines.UseCastleImpl == Defines.CastleImplementation.UNITY3D){
				returnVal = new cuiImageSequenceWindow_Unity3D(parent, name);
			}
			// A null list is accepted and adds no frames.
			returnVal.appendFrameList(framePathList);
	
			return returnVal;
		}
		
		public void appendFrame(string path){
			if(path != null && path != string.Empty){
				// Frame children are named after this window plus their index; only the first
				// frame starts visible, and each copies the current size and fit.
				cuiTexturedWindow tWindow = cuiTexturedWindow.makeTexturedWindow(this, path, Name + sequence.Count.ToString());
				tWindow.Show = sequence.Count == 0;
				tWindow.Size = Size;
				tWindow.Fit = Fit;
				sequence.Add(tWindow);
			}
		}
		
		public void appendFrameList(List<string>pathList){
			if(pathList != null){
				for(int i = 0 ; i < pathList.Count; ++i){
					appendFrame(pathList[i]);
				}
			}
		}
		
		public void removeEndFrame(){
			if(sequence.Count > 0){
				Debug.LogError("sequence.Count > 0 : " + sequence.Count);
				cuiWindow tWindow = sequence[sequence.Count - 1];
				// The frame is detached from this window, destroyed and then dropped from the
				// list.
				tWindow.Parent = null;
				tWindow.destroy();
				sequence.RemoveAt(sequence.Count - 1);
			}
		}
		
		public cuiTexturedWindow getFrame(int frame){
			if(frame >= 0 && frame < sequence.Count){
				return sequence[frame];
			}
			return null;
		}
		
		//AnimatedWindow required
		protected override void applyPlay()
		{}
		
		protected override void applyPause (){
			
		}

		protected override void applyLoop (bool loop){}

		protected override void applyStop ()
		{
			CurrentTime = 0;
			currentTime = 0;
		}

		protected override void applyReset ()
		{
			CurrentTime = 0;
			currentTime = 0;
		}

		protected override void applyPlaySpeed ()
		{}
		
		public int FrameCount { get { return sequence.Count; } }
		
		public float Framerate { get { return fps; } set { fps = value; } }
		
		/// <summary>
		/// Seconds for one pass, FrameCount / Framerate: for example, 10 frames at 5 fps last 2 s.
		/// A zero framerate gives 0.
		/// </summary>
		public float TimeLength{
			get{
				if(Framerate == 0){
					return 0;
				}
				return FrameCount / Framerate;
			}
			set{
				// Setting the length changes the framerate instead: for example, 10 frames over 4
				// s gives 2.5 fps.
				if(value != 0){
					Framerate = FrameCount / value;
				} else {
					Framerate = 0;
				}
			}
		}
		
		private void updateCurrentTime(){
			if(Application.isPlaying) { 
				if(state == cuiAnimatedTexturedWindow.AnimationState.PLAYING){
					// Past the end without looping, playback stops, is forced to PAUSED and parks
					// on the last frame with time equal to TimeLength, so CurrentFrame keeps
					// reporting the last frame; when looping, the CurrentTime setter wraps the
					// value.
					float time = CurrentTime + windowManager.getElapsedTime();
					if(time >= TimeLength && !loop){
						stop();
						state = cuiAnimatedTexturedWindow.AnimationState.PAUSED;
						CurrentFrame = FrameCount - 1;
						// Written to the field directly, because the setter would wrap TimeLength
						// back to 0.
						currentTime = TimeLength;
					}else {
						CurrentTime = time;
					}
				}
			}
		}
		
		public float CurrentTime {
			get{
				return currentTime;
			} set{
				if(value == 0 || TimeLength == 0){
					currentTime = 0;
				} else {
					// Wraps into one pass: for example, with TimeLength 2 s a value of 2.3 becomes
					// 0.3.
					currentTime = value % TimeLength;
				}
				//Ensure proper frame visibility foreach. THis is a low res way to do this.
				if(CurrentFrame >= 0){
					cuiTexturedWindow cWindow = sequence[CurrentFrame];
					cWindow.Fit = Fit;
					for(int i = 0; i < sequence.Count; ++i){
						if(cWindow != sequence[i]){
							sequence[i].Show = false;
						}
					}
					cWindow.Show = true;
				}
			}
		}
		
		public override Castle.Units.Vector2i getNativeSize ()
		{
			if(CurrentFrame < 0){ return base.getNativeSize(); }
			return sequence[CurrentFrame].getNativeSize();
		}
		
		public int CurrentFrame{
			get{
				// At or past the end this reports the last index. With no frames that is -1, and
				// with a zero framerate TimeLength is 0, so every time maps to the last frame.
				if(CurrentTime >= TimeLength){ return sequence.Count - 1; }
				// Otherwise the index is time times framerate: for example, 0.3 s at 5 fps on 10
				// frames is 1.5, truncated to frame 1.
				return (int)((CurrentTime * Framerate) % FrameCount);
			} set{
				//find the one we want to Make visible.
				for(int i = 0; i < sequence.Count; ++i){
					sequence[i].Show = false;
				}
				if(Framerate == 0){
					CurrentTime = 0;
				} else {
					// Converted back to seconds: for example, frame 3 at 5 fps is 0.6 s. An index
					// equal to FrameCount reaches TimeLength and wraps to frame 0.
					CurrentTime = value / Framerate;
				}
				if(CurrentFrame >= 0 && CurrentFrame < sequence.Count){
					sequence[CurrentFrame].Show = true;
				}
			}
		}
		
		
		protected override bool updateWindowSize(){
			bool returnVal = base.updateWindowSize();
			// All frames are resized to fill this window only when the base reports a size change.
			if(returnVal){
				//if our size changed. apply resize to all children.
				for(int i = 0 ; i < sequence.Count; ++i){
					sequence[i].sizeRelativeToParent(1f, 1f);
				}
			}
			
			return returnVal;
		}
		
		//Use for TypeOf
		public override System.Type getUnityType(){
			return typeof(cuiImageSequenceWindow);
		}
		
		public override cuiWindowDataType getWindowData(){
			string fullname = "Castle.";
			// Removes the leading namespace so the type is recorded by its short name.
			cuiWindowDataType returnVal = new cuiWindowDataType(getUnityType().ToString().TrimStart(fullname.ToCharArray()), Name);
			returnVal.attributes = getWindowDataAttributes();
			
			// Frame windows are skipped as children because they are rebuilt from the FrameList
			// attribute on load.
			List<cuiWindow> unfindables = new List<cuiWindow>();
			for(int i = 0; i < sequence.Count; ++i){
				unfindables.Add(sequence[i] as cuiWindow);
			}
			
			for(int i = 0 ; i < SubWindows.Count; ++i){
				cuiWindow child = SubWindows[i];
				if(!unfindables.Contains(child)){
					returnVal.children.Add(child.getWindowData());
				}
			}
			
			LinkedListNode<cuiStyler> nextNode = null;
			nextNode = stylers.First;
			while(nextNode != null){
				returnVal.stylers.Add(nextNode.Value.getSerialData());
				nextNode = nextNode.Next;
			}
			
			return returnVal;
		}
		
		public override cuiTexturedWindow.FitStyle Fit{
			get{
				return base.Fit;
			}set{
				// The fit is pushed to every frame so all frames scale the same way.
				base.Fit = value;
				foreach(cuiTexturedWindow frame in sequence){
					frame.Fit = base.Fit;
				}
			}
		}
		
		public override List<cuiAttributePair>  getWindowDataAttributes(){
			List<cuiAttributePair> attribs = base.getWindowDataAttributes();
			
			attribs.Add(cuiFactory.makeFramerateAttr(Framerate));
			
			attribs.Add(cuiFactory.makeFrameListAttr(sequence));
			return attribs;
		}
		
		public override void setWindowDataAttributes (List<cuiAttributePair> attributes){
			base.setWindowDataAttributes (attributes);
			
			cuiAttributePair tuple = null;
			for(int i = 0; i < attributes.Count; ++i){
				tuple = attributes[i];
				switch(tuple.Key){
				
					case "FrameList":
						List<string> pList = cuiFactory.parseStringList(tuple.Value);
						// A list that matches the existing frames path for path is not appended
						// again, so reapplying the same data does not duplicate frames.
						bool same = pList.Count == FrameCount;
						for(int j = 0; j < pList.Count && same; ++j){ 
							same = pList[j] == sequence[j].TexturePath; 
						}
						if(!same) { appendFrameList(pList); }
						break;
					
					case "FrameRate":
						Framerate = cuiFactory.parseFloat(tuple.Value);
						break;
						
					default:
						break;
				}
			}
		}

	}
}
