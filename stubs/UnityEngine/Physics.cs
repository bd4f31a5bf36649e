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
	}

	/// <summary>
	/// What a ray hit: the collider, its object's transform and the distance.
	/// </summary>
	public struct RaycastHit
	{
		public Transform transform { get; internal set; }
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
	}

	/// <summary>
	/// A shape that rays can hit.
	/// </summary>
	public class Collider : Component
	{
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
		/// <summary>
		/// The nearest box collider, on an active scene object whose layer is in the mask, that the ray
		/// meets within maxDistance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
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
					if (component is BoxCollider box && box.bounds.IntersectRay(ray, out float distance)
						&& distance <= maxDistance && (!hit || distance < hitInfo.distance))
					{
						hit = true;
						hitInfo = new RaycastHit { transform = go.transform, collider = box, distance = distance };
					}
				}
			}
			return hit;
		}
	}
}
