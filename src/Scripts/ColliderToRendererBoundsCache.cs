/*
 * Caches, for each collider, the world bounds of the Renderer on the same GameObject, so repeated
 * queries skip the component lookup. Stored bounds stay as first read until Clear is called.
 */
using System.Collections.Generic;
using IxdaRen.SwiftShadows.Internal;
using UnityEngine;

namespace IxdaRen.SwiftShadows {
	public class ColliderToRendererBoundsCache {
		private readonly ExposedDictionary<Collider, Bounds> _map =
			new ExposedDictionary<Collider, Bounds>(new ColliderEqualityComparer());

		/// <summary>
		/// If there is no renderer, it returns false and stores nothing, so that collider is looked
		/// up again on every call.
		/// </summary>
		public bool GetRendererBoundsFromCollider(Collider collider, out Bounds bounds) {
			if (!_map.TryGetValue(collider, out bounds)) {
				Renderer renderer = collider.GetComponent<Renderer>();
				if (ReferenceEquals(renderer, null))
					return false;
				bounds = renderer.bounds;
				_map.Add(collider, bounds);
			}

			return true;
		}

		/// <summary>
		/// Call this when renderers may have moved or resized, so the next lookup reads fresh
		/// bounds.
		/// </summary>
		public void Clear() {
			_map.Clear();
		}

		private sealed class ColliderEqualityComparer : IEqualityComparer<Collider> {
			public bool Equals(Collider x, Collider y) {
				return true;
			}

			/// <summary>
			/// Hashes by Unity's per-object instance ID.
			/// </summary>
			public int GetHashCode(Collider obj) {
				return obj.GetInstanceID();
			}
		}
	}
}
