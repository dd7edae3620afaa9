using System;
using System.Collections.Generic;

namespace Castle
{
	/// <summary>
	/// Hands out the engine layers the windows render on: one default layer, a pool of layers for
	/// further cameras (camera windows, perspective windows) and a reserve layer shared when the
	/// pool runs out.
	/// </summary>
	public class cuiLayerManager
	{
		/// <summary>
		/// An engine layer and the culling mask that sees only it.
		/// </summary>
		private class Layer : cuiWindowLayer
		{
			private int layer;
			public Layer(int layer) { this.layer = layer; }
			int cuiWindowLayer.Layer { get { return layer; } }
			public int LayerCullingMask { get { return 1 << layer; } }
		}

		public const int DEFAULT_LAYER = 8;
		public const int RESERVE_LAYER = 9;
		public const int FIRST_POOLED_LAYER = 10;
		public const int LAST_POOLED_LAYER = 31;

		private static readonly cuiLayerManager instance = new cuiLayerManager();
		private static readonly cuiWindowLayer defaultLayer = new Layer(DEFAULT_LAYER);
		private static readonly cuiWindowLayer reserveLayer = new Layer(RESERVE_LAYER);
		private static readonly List<cuiWindowLayer> freeLayers = makePool();
		private static readonly Queue<Action<cuiLayerManager, cuiWindowLayer>> waiting = new Queue<Action<cuiLayerManager, cuiWindowLayer>>();

		private cuiLayerManager()
		{
		}

		private static List<cuiWindowLayer> makePool()
		{
			List<cuiWindowLayer> pool = new List<cuiWindowLayer>();
			for (int i = FIRST_POOLED_LAYER; i <= LAST_POOLED_LAYER; ++i) pool.Add(new Layer(i));
			return pool;
		}

		public static cuiWindowLayer DefaultLayer
		{
			get { return defaultLayer; }
		}

		/// <summary>
		/// Layer to use while none is free; it may be shared.
		/// </summary>
		public static cuiWindowLayer ReserveGOLayer
		{
			get { return reserveLayer; }
		}

		public static int FreeLayerCount
		{
			get { return freeLayers.Count; }
		}

		/// <summary>
		/// Takes a free layer out of the pool; the default layer when none is left.
		/// </summary>
		public static cuiWindowLayer WithdrawCastleLayer()
		{
			if (freeLayers.Count == 0) return defaultLayer;
			cuiWindowLayer layer = freeLayers[0];
			freeLayers.RemoveAt(0);
			return layer;
		}

		/// <summary>
		/// Gives a layer back; the first caller still waiting for one gets it at once.
		/// </summary>
		public static void DepositCastleLayer(cuiWindowLayer layer)
		{
			if (layer == null || layer == defaultLayer || layer == reserveLayer || freeLayers.Contains(layer)) return;
			if (waiting.Count > 0)
			{
				waiting.Dequeue()(instance, layer);
				return;
			}
			freeLayers.Add(layer);
		}

		/// <summary>
		/// Hands a free layer to the callback now and returns true; else returns false and the
		/// callback gets the next layer deposited.
		/// </summary>
		public static bool RequestCastleLayer(Action<cuiLayerManager, cuiWindowLayer> receiver)
		{
			if (receiver == null) return false;
			if (freeLayers.Count > 0)
			{
				receiver(instance, WithdrawCastleLayer());
				return true;
			}
			waiting.Enqueue(receiver);
			return false;
		}
	}
}
