// Stand-in for the Unity engine's Transform (UnityEngine): the parent/child tree of the scene and each
// object's pose, local and in the world (world = parent's world * translate * rotate * scale).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Position, rotation and scale relative to the parent; the world values follow the parent chain.
	/// </summary>
	public sealed class Transform : Component
	{
		internal Transform parentRaw;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform(GameObject owner)
		{
			this.owner = owner;
		}

		public Vector3 localPosition { get; set; }

		public Quaternion localRotation { get; set; } = Quaternion.identity;

		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			get { return parentRaw is null ? localPosition : parentRaw.TransformPoint(localPosition); }
			set { localPosition = parentRaw is null ? value : parentRaw.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentRaw is null ? localRotation : parentRaw.rotation * localRotation; }
			set { localRotation = parentRaw is null ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
		}

		/// <summary>
		/// The product of the scales up the parent chain.
		/// </summary>
		public Vector3 lossyScale
		{
			get { return parentRaw is null ? localScale : Vector3.Scale(parentRaw.lossyScale, localScale); }
		}

		/// <summary>
		/// Setting it keeps the world position, rotation and scale.
		/// </summary>
		public Transform parent
		{
			get { return parentRaw; }
			set { SetParent(value, true); }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		/// <summary>
		/// With worldPositionStays false the local pose is kept instead of the world pose.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent is not null && parent.destroyed)
			{
				parent = null;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			parentRaw?.children.Remove(this);
			parentRaw = parent;
			parent?.children.Add(this);
			if (worldPositionStays)
			{
				rotation = worldRotation;
				position = worldPosition;
				localScale = parent is null ? worldScale : Vector3.Divide(worldScale, parent.lossyScale);
			}
			EngineHost.RefreshTree(gameObject);
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		/// <summary>
		/// A direct child by name (inactive ones too), or a "a/b" path of children.
		/// </summary>
		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length > 0)
				{
					current = current.children.Find(child => child.name == part);
					if (current is null)
					{
						return null;
					}
				}
			}
			return current;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		/// <summary>
		/// Turns by these Euler angles about the object's own axes.
		/// </summary>
		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = localRotation * Quaternion.Euler(eulerAngles);
		}

		/// <summary>
		/// A point in this object's space to world space.
		/// </summary>
		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, point);
			return parentRaw is null ? local : parentRaw.TransformPoint(local);
		}

		/// <summary>
		/// A world point to this object's space.
		/// </summary>
		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = parentRaw is null ? point : parentRaw.InverseTransformPoint(point);
			return Vector3.Divide(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
		}
	}
}
