// Stand-in for the Unity engine's physics queries (UnityEngine): Ray, RaycastHit, Collider, BoxCollider
// and Physics.Raycast against the world boxes of the box colliders in the scene.
namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		/// <summary>
		/// The direction is normalised.
		/// </summary>
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}

		public Vector3 GetPoint(float distance)
		{
			return origin + direction * distance;
		}
	}

	/// <summary>
	/// What a ray hit: the collider, its object's transform, the point and the distance.
	/// </summary>
	public struct RaycastHit
	{
		public Transform transform { get; internal set; }
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	/// <summary>
	/// A shape that rays can hit.
	/// </summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		/// <summary>
		/// The world-space box around the collider.
		/// </summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	/// <summary>
	/// A box of `size` around `center`, both in the object's own space.
	/// </summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>
		/// Centre and size scaled by the object's world scale; rotation does not turn the box.
		/// </summary>
		public override Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(center), Vector3.Abs(Vector3.Scale(transform.lossyScale, size))); }
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>
		/// The nearest enabled box collider, on an active scene object whose layer is in the mask, that
		/// the ray meets within maxDistance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			foreach (GameObject go in EngineHost.scene)
			{
				if ((layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component component in go.components)
				{
					if (component is BoxCollider box && box.enabled && box.bounds.IntersectRay(ray, out float distance)
						&& distance <= maxDistance && (!hit || distance < hitInfo.distance))
					{
						hit = true;
						hitInfo = new RaycastHit { transform = go.transform, collider = box, point = ray.GetPoint(distance), distance = distance };
					}
				}
			}
			return hit;
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray, out RaycastHit hitInfo, maxDistance, layerMask);
		}
	}
}
