/*
 * Keeps the window's quad showing the target's texture. Setting Target subscribes to the target's
 * OnChangeTexture and each change runs setTexture, which picks a material, sets the texture and
 * the flip mapping, then runs the pose update.
 */
using UnityEngine;

namespace Castle
{
	/// <summary>
	/// Anchor that shows a texture on the window's quad: follows the target's texture, flips and
	/// alpha.
	/// </summary>
	public class cuiTexturedWindowAnchor_Unity3DOrtho : cuiResourceWindowAnchor_Unity3DOrtho
	{
		protected Texture texture;
		protected bool useSharedMaterial;

		public cuiTexturedWindowAnchor_Unity3DOrtho(cuiAnchoredTexturedWindow target, bool useSharedMaterial)
			: base(target)
		{
			// Set before Target, because the Target setter calls setTexture, which reads this
			// flag.
			this.useSharedMaterial = useSharedMaterial;
			Target = target;
		}

		public new cuiAnchoredWindow Target
		{
			get { return base.Target; }
			set
			{
				cuiAnchoredTexturedWindow old = base.Target as cuiAnchoredTexturedWindow;
				if (old != null) old.OnChangeTexture -= onChangeTexture;
				base.Target = value;
				cuiAnchoredTexturedWindow textured = value as cuiAnchoredTexturedWindow;
				if (textured != null)
				{
					// Removing before adding leaves at most one handler on the window, however
					// often it is set.
					textured.OnChangeTexture -= onChangeTexture;
					textured.OnChangeTexture += onChangeTexture;
					setTexture(textured.getTexture());
				}
			}
		}

		/// <summary>
		/// Takes the target's current texture.
		/// </summary>
		protected virtual void onChangeTexture()
		{
			cuiAnchoredTexturedWindow textured = anchoredWindow as cuiAnchoredTexturedWindow;
			if (textured != null) setTexture(textured.getTexture());
		}

		public Texture Texture
		{
			get { return texture; }
		}

		/// <summary>
		/// Shows the texture on the quad (null shows nothing).
		/// </summary>
		public virtual void setTexture(Texture newTexture)
		{
			texture = newTexture;
			if (renderer == null) return;
			Material material;
			// While playing with the shared flag, the material comes from caMaterialPool for this
			// texture and queue 3000 plus queueDepth; otherwise the renderer's own material is
			// edited.
			if (useSharedMaterial && Application.isPlaying)
			{
				material = caMaterialPool.getSharedMaterial(newTexture, null, 3000 + queueDepth);
				renderer.sharedMaterial = material;
			}
			else
			{
				material = renderer.sharedMaterial;
				if (material == null)
				{
					material = caMaterialPool.getSharedMaterial(null, null, 3000);
					// A copy, so that setting mainTexture below leaves the pooled material
					// unchanged.
					material = new Material(material);
					renderer.sharedMaterial = material;
				}
				material.mainTexture = newTexture;
			}
			cuiAnchoredTexturedWindow textured = anchoredWindow as cuiAnchoredTexturedWindow;
			if (textured != null)
			{
				// A flipped axis gets scale -1 and offset 1, mapping u to 1 - u, so 0 shows at 1.
				material.mainTextureScale = new Vector2(textured.getFlipHorizontal() ? -1f : 1f, textured.getFlipVertical() ? -1f : 1f);
				material.mainTextureOffset = new Vector2(textured.getFlipHorizontal() ? 1f : 0f, textured.getFlipVertical() ? 1f : 0f);
			}
			RunUpdatePose();
		}
	}
}
