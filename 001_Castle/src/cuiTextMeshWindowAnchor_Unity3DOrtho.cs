/*
 * Draws the text of a cuiAnchoredTextWindow as a Unity mesh on the anchor's window geometry in an
 * orthographic 3D view. Handlers for events from the target, its font and the window manager do
 * little work themselves: they set one of three dirty flags and request an update. update() then
 * clears each set flag and does its work in this order: rebuild the whole TextMultiMesh, resize
 * it, or apply text and cursor edits in place. Each rebuild or resize puts the mesh into the
 * MeshFilter, swaps the renderer's materials for pooled font materials, and reports a changed
 * required height back to the target. Helpers convert between screen points and mesh-local
 * coordinates for letter hit-testing and cursor placement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Castle ;
using Castle.Units;

namespace Castle
{
	/// <summary>
	/// Anchor that owns one TextMultiMesh and one set of pooled materials for a single anchored
	/// text window.
	/// </summary>
	public class cuiTextMeshWindowAnchor_Unity3DOrtho : cuiResourceWindowAnchor_Unity3DOrtho
	{

		/// <summary>
		/// Replaced by the font's UnityStyle in generateStyle; its lineHeight is the minimum height
		/// used when building or resizing the mesh.
		/// </summary>
		protected GUIStyle style = new GUIStyle ();
		/// <summary>
		/// Last height reported to the target, so sendNewRequiredHeight fires only when the height
		/// changes; starts at 10, the same value getRequiredHeight returns when there is no mesh.
		/// </summary>
		private int currentRequiredHeight = 10;

		/// <summary>
		/// Size seen on the previous onSizeChange, so that a notification carrying the same size
		/// does not trigger a resize.
		/// </summary>
		private Vector2i oldSize = new Vector2i(0,0);

		/// <summary>
		/// Stays false until the first mesh has been assigned, so the filter's initial mesh is
		/// never destroyed.
		/// </summary>
		private bool instantiateMeshFilter_Mesh = false;

		private MeshFilter meshFilter = null;

		/// <summary>
		/// Parsed form of the target's DrawValue; recreated on text, font and focus changes before
		/// the mesh reads it.
		/// </summary>
		protected TextDOM textDOM ;
		protected TextMultiMesh textMesh = null;

		protected dtFontInterface font;
		protected dtTextInterface text;
		protected cuiAnchoredTextWindow target;

		private bool updateRePositionText = false;
		private bool updateReformatText = false;
		private bool updateTextValueOrCursor = false;
		/// <summary>
		/// False until the first updateMesh call, which has no earlier material set to return to
		/// the pool.
		/// </summary>
		private bool deleteMaterials = false;
		/// <summary>
		/// One pooled material per submesh font, in submesh order; returned to caMaterialPool when
		/// replaced and in _destroyAnchor.
		/// </summary>
		private Material [] materials = null;


		
		/// <summary>
		/// The Target setter subscribes all handlers and calls setText. The default font makes sure
		/// a style and a TextDOM exist before the target's own font is applied. The MeshFilter is
		/// added before the forced reformat, so the first update can assign the built mesh to it.
		/// </summary>
		public cuiTextMeshWindowAnchor_Unity3DOrtho (cuiAnchoredTextWindow target) : base(target)
		{
			Target = target;

			setFont (caMaterialPool.defaultFont ()); //generates text mesh
			if (target.Font != null)
				setFont (target.Font);
			if (target.Text != null)
				setText (target.Text);
			
			meshFilter = (MeshFilter)windowGeometry.AddComponent (typeof(MeshFilter));


			UpdateReformatText = true;
			update ();

			insts.Add(this);
		}

		/// <summary>
		/// Every constructed anchor is added here and removed again in _destroyAnchor; only the
		/// debug dump reads the list.
		/// </summary>
		static private List<cuiTextMeshWindowAnchor_Unity3DOrtho> insts = new List<cuiTextMeshWindowAnchor_Unity3DOrtho>();
		/// <summary>
		/// Logs the render queue of each shared material of each live anchor. Exceptions are caught
		/// per material, so a failing entry logs the window name and the loop continues.
		/// </summary>
		public static void PrintMaterialRenderQueue()
		{
			for (int y = 0; y<insts.Count; y++)
			{
				for (int x = 0; x<insts[y].renderer.sharedMaterials.Length; x++)
				{
					try
					{
				Debug.Log(string.Format("<color=red>{1} insts[y].renderer.sharedMaterials[x].renderQueue  {0} ", insts[y].renderer.sharedMaterials[x].renderQueue, insts[y].target.Name));
				} catch (Exception)
					{
						Debug.Log(string.Format("<color=red>{1} could not print  {0} ", insts[y].target.Name, insts[y].target.Name));
					}
				}
			}
		}


		/// <summary>
		/// Returns the pooled materials before the base teardown, then disposes the text mesh,
		/// drops the filter and renderer references, and unregisters the instance.
		/// </summary>
		protected override void _destroyAnchor ()
		{
			if (materials != null)
			{
				for (int i = 0; i<materials.Length; i++)
				{
					caMaterialPool.depositFont(materials[i]);
				}
			}
			base._destroyAnchor();

			if (textMesh != null) {
				textMesh.Dispose();
				textMesh = null;
			}

			meshFilter = null;

			renderer = null;

			insts.Remove (this);
		}
		
		/// <summary>
		/// Truncated height of the laid-out text, or 10 while no mesh has been built.
		/// </summary>
		public virtual int getRequiredHeight ()
		{
			if (textMesh != null)
				return (int)textMesh.Height;
			else
				return 10;
		}
		
		/// <summary>
		/// Re-applies the target font and rebuilds the DOM when its top node's string no longer
		/// equals DrawValue, then measures it at the current viewport height and font scale. A 10
		/// unit margin is added, so a measured width of 120 gives 130. The result is 10 without a
		/// mesh or window manager.
		/// </summary>
		public virtual int getRequiredWidth ()
		{
			if (target != null && target.Font != null)
				setFont (target.Font);
			
			if (textDOM == null || textDOM.TopNode.ToString () != target.DrawValue)
				textDOM = new TextDOM (target.Text.DomValue, target.Font);
			
			if (textMesh != null && WindowManager != null)
				return (int)TextMultiMesh.calcWidth (style, textDOM, textMesh.ViewportHeight, WindowManager.FontSizeScaleFactor) + 10;
			else
				return 10;
		}
		
		public virtual int returnStringIndex (Vector2i pt)
		{
			LetterMesh letter = getLetterAtPoint (pt);
			// Points that hit no letter give -1, as cuiTextControl's callers expect.
			if (letter != null)
				return letter.totalPosition;
			else
				return -1;
		}
		
		/// <summary>
		/// PointTo3D maps the screen point into the manager's 3D space. Subtracting the geometry's
		/// local position and dividing by its lossy scale undoes the placement done in
		/// updatePosition3D. z is always 0.
		/// </summary>
		public UnityEngine.Vector3 PointToLocal3D (Vector2i mousePoint)
		{
			Vector2f position3d = PointTo3D (new Vector2f (mousePoint));
			Vector3 localPoint = new Vector3 ((position3d.x - windowGeometry.transform.localPosition.x) / windowGeometry.transform.lossyScale.x, (position3d.y - windowGeometry.transform.localPosition.y) / windowGeometry.transform.lossyScale.y, 0);
			return localPoint;
		}
		
		
		/// <summary>
		/// textMesh must already exist; the point is converted to mesh-local space before the
		/// letter lookup.
		/// </summary>
		public LetterMesh getLetterAtPoint (Vector2i mousePoint)
		{
			LetterMesh letter = null;
			letter = textMesh.getLetterByCoord (PointToLocal3D (mousePoint));
			return letter;
		}
		
		/// <summary>
		/// Inverse of PointToLocal3D: scales by the lossy scale, offsets by the local position,
		/// then projects to the screen. The float result is passed to the Vector2i constructor.
		/// </summary>
		public Vector2i Local3DToPoint (UnityEngine.Vector3 localCoord)
		{
			
			Vector2i returnValue;
			
			Vector2f returnPoint = World3DToScreenPoint (new Vector3 (localCoord.x * windowGeometry.transform.lossyScale.x + windowGeometry.transform.localPosition.x, localCoord.y * windowGeometry.transform.lossyScale.y + windowGeometry.transform.localPosition.y, 0.0f));
			returnValue = new Vector2i (returnPoint.x, returnPoint.y);
			
			return returnValue;
			
		}
		
		/// <summary>
		/// Screen position of vertex 0 of the cursor mesh, or (0,0) while there is no mesh or
		/// cursor.
		/// </summary>
		public Vector2i getCursorScreenUpperLeftPoint ()
		{
			if (textMesh != null && textMesh.CursorMesh != null)
				return Local3DToPoint (textMesh.CursorMesh.Vert (0));
			else
				return new Vector2i (0, 0);
			
		}
		
		/// <summary>
		/// Same as the upper-left variant, but uses vertex 3 of the cursor mesh.
		/// </summary>
		public Vector2i getCursorScreenBottonRightPoint ()
		{
			if (textMesh != null && textMesh.CursorMesh != null)
				return Local3DToPoint (textMesh.CursorMesh.Vert (3));
			else
				return new Vector2i (0, 0);
		}
		

		
		/// <summary>
		/// A rebuild comes first because it already uses the current size and cursor. Each flag is
		/// cleared before its work runs. While RenderEnable is false the flags stay set, and the
		/// work runs on the first update after rendering is enabled again.
		/// </summary>
		public override void update ()
		{
			base.update ();
			
			if (RenderEnable) {
				
				if (UpdateReformatText) {
					UpdateReformatText = false;
					generateMesh ();
				}
				
				if (UpdateRePositionText) {
					UpdateRePositionText = false;
					updateMultiMeshSize ();
				}
				
				if (UpdateTextValueOrCursor) {
					UpdateTextValueOrCursor = false;
					editMultiTextMesh ();
				}
					
				
				
			}
		}
		
		public float getLineHeight ()
		{
			return style.lineHeight;
		}
		
		
		/// <summary>
		/// Moves the OnValueChange subscription from the old text source to the new one and applies
		/// the new value immediately. Passing null only detaches.
		/// </summary>
		public void setText (dtTextInterface text)
		{
			if (this.text != null)
				this.text.OnValueChange -= this.updateTextValue;
			
			this.text = text;
			
			if (this.text!= null)
			{
				updateTextValue (this.text.Value);
				this.text.OnValueChange += this.updateTextValue;
			}
		}
		
		/// <summary>
		/// Returns early when cursor position and visibility already match the mesh; the sender
		/// must be a cuiTextControlDynamic for the casts. If no cursor mesh exists yet, a full
		/// rebuild is requested instead of an edit.
		/// </summary>
		public void cursorChange (cuiWindow sender)
		{
			if (textMesh != null && textMesh.CursorMesh != null)
			{
				if (((cuiTextControlDynamic)sender).CursorPosition == textMesh.CursorPosition && ((cuiTextControlDynamic)sender).ShowCursor == textMesh.ShowCursor)
					return;
				UpdateTextValueOrCursor = true;
			} else {
				UpdateReformatText = true;
			}
			sendUpdateRequest ();
		}
		
		/// <summary>
		/// Visibility-only variant: returns early when the mesh already shows or hides the cursor
		/// as requested.
		/// </summary>
		public void cursorChange (cuiWindow sender, bool show)
		{
			if (textMesh != null && textMesh.CursorMesh != null)
			{
				if (show == textMesh.ShowCursor)
					return;
				UpdateTextValueOrCursor = true;
			} else {
				UpdateReformatText = true;
			}
			sendUpdateRequest ();
		}
		
		/// <summary>
		/// Moves the OnAttributeChange subscription to the new font and rebuilds the style and DOM
		/// from it. A reformat is flagged even when the font is null.
		/// </summary>
		public void setFont (dtFontInterface font)
		{
			if (this.font != null)
				this.font.OnAttributeChange -= this.onFontChange;
			
			this.font = font;
			
			if (font != null) {
				font.OnAttributeChange += onFontChange;
				generateStyle ();
				textDOM = new TextDOM (target.DrawValue, font);
			}
			
			UpdateReformatText = true;
			RunUpdatePose ();
			
		}
		
		/// <summary>
		/// The font size is truncated to an int, so 12.7 becomes 12.
		/// </summary>
		public void generateStyle ()
		{		
			
			style = font.UnityStyle;
			
			style.fontSize = (int)font.getSize ();
			
			
		}
		
		protected void onFontChange (dtFontInterface font)
		{
			generateStyle ();
			textDOM = new TextDOM (target.DrawValue, font);
			UpdateReformatText = true;
			sendUpdateRequest ();
		}
		
		private bool UpdateRePositionText {
			get {
				return updateRePositionText;
			}
			set {
				updateRePositionText = value;
			}
		}

		private bool UpdateReformatText {
			get {
				return updateReformatText;
			}
			set {
				updateReformatText = value;

			}
			
		}
		
		/// <summary>
		/// The first DOM only flags a rebuild and sends no update request. Later values with rich
		/// text need a full rebuild, while plain text is edited in place in the existing mesh. The
		/// last TextDOM argument is true for targets that are not subclasses of
		/// cuiTextControlDynamic.
		/// </summary>
		protected void updateTextValue (string value)
		{
			if (textDOM == null)
			{
				UpdateReformatText = true;
				textDOM = new TextDOM (target.DrawValue, target.Font, null, !target.GetType().IsSubclassOf(typeof(cuiTextControlDynamic)));
			} else {
				textDOM = new TextDOM (target.DrawValue, target.Font, null, !target.GetType().IsSubclassOf(typeof(cuiTextControlDynamic)));
		

				if(textDOM.richText) {
					UpdateReformatText = true;
				} else {
					UpdateTextValueOrCursor  = true;
				}
				sendUpdateRequest ();
			}
		}
		
		protected void onTextWrappingChange (cuiWindow sender)
		{
			UpdateReformatText = true;
			sendUpdateRequest ();
		}
		
		protected void onAlignmentChange (Defines.AlignmentHorizontal horz, Defines.AlignmentVertical vert)
		{
			UpdateReformatText = true;
			sendUpdateRequest ();
		}
		
		/// <summary>
		/// Only losing focus causes a rebuild; a missing DOM is created first so generateMesh has
		/// one to lay out.
		/// </summary>
		protected void onFocusChange (cuiWindow sender, bool focus)
		{
			if (focus == false)
			{
				if (textDOM == null )textDOM = new TextDOM(Target.DrawValue, Target.Font, null, !Target.GetType().IsSubclassOf(typeof(cuiTextControlDynamic)));
				UpdateReformatText = true;
				sendUpdateRequest ();
			}
		}
		
		protected override void onResolutionChange (Vector2i resolution)
		{
			UpdateReformatText = true;
			sendUpdateRequest ();
			base.onResolutionChange (resolution);
		}
		
		private bool UpdateTextValueOrCursor {
			get {
				return updateTextValueOrCursor;
			}
			set {
				updateTextValueOrCursor = value;
			}
		}
		
		
		/// <summary>
		/// Places the geometry at the target's screen position mapped into 3D, at depth GeoLocalZ,
		/// rotated by the window's Rot about z. The scale is 1 divided by the viewport height, so
		/// 720 gives about 0.00139.
		/// </summary>
		protected override void updatePosition3D ()
		{
			if (target != null && target.WindowManager != null) {
				Vector2f screenPos3d = PointTo3D (new Vector2f (target.getScreenPos ()));
				
				if (windowGeometry != null) {
					windowGeometry.transform.localPosition = new UnityEngine.Vector3 (screenPos3d.x, screenPos3d.y, GeoLocalZ);
					windowGeometry.transform.eulerAngles = new UnityEngine.Vector3(0, 0, target.getWindow().Rot);
					
					float s = 1f / WindowManager.Viewport.Resolution.y;
					windowGeometry.transform.localScale = new UnityEngine.Vector3 (s, s, 1f);
				}
			}
		}
		
		/// <summary>
		/// Left empty: size changes reach the text mesh through onSizeChange and
		/// updateMultiMeshSize.
		/// </summary>
		protected override void updateSize ()
		{
		}
		
		protected override void onSizeChange (cuiWindow sender)
		{
			// Compared before oldSize is overwritten below.
			if (oldSize != sender.Size)
				UpdateRePositionText = true;
			
			RunUpdatePose ();
			oldSize = sender.Size;
		}
		
		/// <summary>
		/// A rotation change rebuilds the whole mesh rather than only repositioning it.
		/// </summary>
		protected override void onRotChange (cuiWindow sender)
		{
			UpdateReformatText = true;
			RunUpdatePose ();
		}
		
		
		/// <summary>
		/// The font-scale handler is removed before the base call and added after it, so it stays
		/// subscribed to whichever manager is current. The mesh's viewport height is synced to the
		/// new resolution.
		/// </summary>
		protected override void onWindowManagerChange (cuiManagedObject sender)
		{
			if(WindowManager != null)
				WindowManager.OnFontSizeScaleFactorChange -= changeFontScale;

			base.onWindowManagerChange (sender);

			if (textMesh != null && WindowManager != null)
			{
				textMesh.ViewportHeight = WindowManager.Viewport.Resolution.y;
			}

			if(WindowManager != null)
				WindowManager.OnFontSizeScaleFactorChange += changeFontScale;

		}
		
		/// <summary>
		/// Resizes the existing mesh instead of rebuilding it. The height is clamped up to the line
		/// height, so a size.y of 8 with a lineHeight of 14 gives 14. Without a manager, the
		/// viewport height and scale factor are both 1.
		/// </summary>
		protected void updateMultiMeshSize ()
		{
			if (target.Text != null) {
				
				if (textMesh != null) {
					float mHeight = target.Size.y;
					if (target.Size.y < style.lineHeight)
						mHeight = style.lineHeight;
					
					float veiwportHeight = 1f;
					
					float fontSizeScaleFactor = 1.0f;
					
					if (WindowManager != null)
					{
						Vector2i returnValue = WindowManager.Viewport.Resolution;
						veiwportHeight = returnValue.y;
						fontSizeScaleFactor = WindowManager.FontSizeScaleFactor;
					}
					
					textMesh.Resize (target.Size.x, mHeight, veiwportHeight, fontSizeScaleFactor);
					
					updatePosition3D ();
					
					
					updateMesh ();
					if (getRequiredHeight() != currentRequiredHeight) {
						currentRequiredHeight = getRequiredHeight();
						Target.sendNewRequiredHeight();
					}
				}
			}
			
		}
		
		
		
		/// <summary>
		/// Pushes the current DOM, cursor position and cursor visibility into the existing mesh
		/// without a new layout.
		/// </summary>
		protected void editMultiTextMesh ()
		{
			if (textMesh != null)
				textMesh.ApplyChangesToText (textDOM, target.CursorPosition, target.ShowCursor);
		}
		
		/// <summary>
		/// Disposes any previous mesh and builds a new one from the current size, cursor and
		/// wrapping mode. updateMesh is then subscribed to the new mesh's onUpdateMeshEvent, so
		/// later changes inside the mesh reach the filter and the renderer.
		/// </summary>
		protected void generateMesh ()
		{
			if (target.Text != null)
			{
				float mHeight = target.Size.y;

				if (target.Size.y < style.lineHeight)
					mHeight = style.lineHeight;
				
				float verticalRezMul = 1f;
					
				float fontSizeScaleFactor = 1.0f;
				
				if (WindowManager != null)
				{
					Vector2i returnValue = WindowManager.Viewport.Resolution;
					verticalRezMul = returnValue.y;
					fontSizeScaleFactor = WindowManager.FontSizeScaleFactor;
				}
				
				if (textMesh != null)
					textMesh.Dispose();
				
				// Multiline targets: WRAPPING maps to MULTILINE_WRAP and OVERFLOW to
				// MULTILINE_OVERFLOW. Single-line targets: WRAPPING maps to SINGLELINE_CLIP and
				// OVERFLOW to SINGLELINE_OVERFLOW. Any other mode keeps MULTILINE_WRAP.
				TextMultiMesh.TextWrappingOptions wrappingOptions = TextMultiMesh.TextWrappingOptions.MULTILINE_WRAP;
				
				if (target.Multiline) {
					if (target.TextWrappingMode == cuiTextControl.TextWrappingOptions.WRAPPING)
						wrappingOptions = TextMultiMesh.TextWrappingOptions.MULTILINE_WRAP;
					if (target.TextWrappingMode == cuiTextControl.TextWrappingOptions.OVERFLOW)
						wrappingOptions = TextMultiMesh.TextWrappingOptions.MULTILINE_OVERFLOW;
				} else {
					if (target.TextWrappingMode == cuiTextControl.TextWrappingOptions.WRAPPING)
						wrappingOptions = TextMultiMesh.TextWrappingOptions.SINGLELINE_CLIP;
					if (target.TextWrappingMode == cuiTextControl.TextWrappingOptions.OVERFLOW)
						wrappingOptions = TextMultiMesh.TextWrappingOptions.SINGLELINE_OVERFLOW;
				}
				
				dtFontInterface overrideFont = font;
				
				
				// The target's alignment override is set on a new dtFont built from the current
				// font, not on the font field itself.
				if (Target.OverrideFontVerticalAlignment != Defines.AlignmentVertical.NONE || 
					Target.OverrideFontHorizontalAlignment != Defines.AlignmentHorizontal.NONE)
				{
					overrideFont = new dtFont(overrideFont);
					((dtFont)overrideFont).setAlignment(Target.OverrideFontVerticalAlignment, Target.OverrideFontHorizontalAlignment);
				}
				
				textMesh = new TextMultiMesh (overrideFont, textDOM, target.Size.x,
				                              mHeight, verticalRezMul, 
				                              target.ShowCursor,
				                              target.CursorPosition,
				                              wrappingOptions,
				                              fontSizeScaleFactor); 
				
				
				updatePosition3D ();
				
				updateMesh ();
				textMesh.onUpdateMeshEvent += this.updateMesh;
				
				if (getRequiredHeight() != currentRequiredHeight) {
					currentRequiredHeight = getRequiredHeight();
					Target.sendNewRequiredHeight();
				}
			}
		}
		
		/// <summary>
		/// In play mode the previous filter mesh is destroyed with Destroy, and in the editor with
		/// DestroyImmediate. Both happen only after the first assignment and when that mesh differs
		/// from the new one. The material set is then rebuilt from the mesh's submesh fonts.
		/// </summary>
		protected void updateMesh ()
		{
			if (meshFilter != null) {
				if (Application.isPlaying) {
					if (instantiateMeshFilter_Mesh && meshFilter.mesh != textMesh.Mesh.Mesh && meshFilter.mesh != null)
						GameObject.Destroy (meshFilter.mesh);
				} else {
					if (instantiateMeshFilter_Mesh && meshFilter.sharedMesh != textMesh.Mesh.Mesh && meshFilter.sharedMesh != null)
						GameObject.DestroyImmediate (meshFilter.mesh);
				}
				instantiateMeshFilter_Mesh = true;
				meshFilter.mesh = textMesh.Mesh.Mesh;
			}
			
			
			// The new set is loaded from the pool before the old one is deposited.
			Material[] oldMaterials = materials;
			materials = new Material[textMesh.Mesh.SubMeshFonts.Count];
			// With the override flag, each font material is loaded with renderQueueOverride;
			// otherwise -1 is passed.
			if (useRenderQueueOverride)
			{
				for (int i = 0; i < textMesh.Mesh.SubMeshFonts.Count; i++)
				{
					materials[i] = caMaterialPool.loadFont(textMesh.Mesh.SubMeshFonts[i].Value.getFontPath(), renderQueueOverride);
				}
			} else
			{
				for (int i = 0; i < textMesh.Mesh.SubMeshFonts.Count; i++)
				{
					materials[i] = caMaterialPool.loadFont(textMesh.Mesh.SubMeshFonts[i].Value.getFontPath(), -1);
				}
			}
			
			if (deleteMaterials == true )
			{
				// The old materials are returned to the pool, which keeps them alive while the new
				// set or other anchors still use them.
				if (! UnityEngine.Application.isPlaying)
				{
					for (int i =0; i < oldMaterials.Length; i++)
					{
						caMaterialPool.depositFont(oldMaterials[i]);
					}
				} else {

					for (int i = 0; i < oldMaterials.Length; i++)
					{
						caMaterialPool.depositFont(oldMaterials[i]);
					}
					
				}
			} else
			{
				deleteMaterials = true;
			}
			
			
			
			if (renderer != null) 
			{
				// Material i pairs with submesh i, because the array was filled in SubMeshFonts
				// order.
				renderer.sharedMaterials = materials;
			}
			
			
		}
		
		/// <summary>
		/// Writes the field directly; the effect is the same as setting UpdateReformatText.
		/// </summary>
		protected void changeFontScale (object sender)
		{
			updateReformatText = true;
			sendUpdateRequest ();
		}
		
		public TextMultiMesh TextMesh {
			get {
				return textMesh;
			}
		}
		
		protected string sourceText {
			get {
				return target.DrawValue;
			}
		}
		
		/// <summary>
		/// Removes every handler from the old target and its font, stores the new target here and
		/// in the base class, and subscribes the same handlers to the new one. The anchor is
		/// parented to the parent window's anchor, and the target's text is pushed through setText.
		/// </summary>
		public cuiAnchoredTextWindow Target {
			get {
				return target;
			}
			set {
				if (target != null) {
					target.onSetText -= this.setText;
					target.onSetFont -= this.setFont;
					target.onCursorPositionChange -= this.cursorChange;
					target.onCursorShowChange -= this.cursorChange;
					
					if (target.Font != null)
						target.Font.OnAttributeChange -= this.onFontChange;
					
					target.onWindowFocus -= this.onFocusChange;
					target.onTextWrappingChange -= this.onTextWrappingChange;
					target.onAlignmentChange -= this.onAlignmentChange;
				}
				
				target = value;
				
				base.Target = value;
				
				
				if (target != null) {
					target.onSetText += this.setText;
					target.onSetFont += this.setFont;
					target.onCursorPositionChange += this.cursorChange;
					target.onCursorShowChange += this.cursorChange;
					
					target.onWindowFocus += onFocusChange;
					target.onTextWrappingChange += this.onTextWrappingChange;
					target.onAlignmentChange += this.onAlignmentChange;
					
					if (target.Font != null)
						target.Font.OnAttributeChange += this.onFontChange;
					
					if (target.Parent != null)
						Parent = target.Parent.Anchor;
					
					setText (target.Text);
					
				}
			}
		}
	}
}
