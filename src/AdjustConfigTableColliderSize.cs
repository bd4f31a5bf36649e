using UnityEngine;

// Adjust the Config Table Collider size (open and close animations to the size of its sprite)
[RequireComponent(typeof(UISprite))]
[RequireComponent(typeof(BoxCollider))]
public class AdjustConfigTableColliderSize : MonoBehaviour {

  /// <summary>
  /// Collider height is the sprite's height plus every child whose name contains "Item", so the
  /// touch area covers the open panel.
  /// </summary>
  void Start () {
		int colliderHeight = gameObject.GetComponent<UISprite>().height;

		for (var i = 0; i < transform.childCount; i++) {
			var actionItem = transform.GetChild(i);
			if (actionItem.name.Contains ("Item")) {
				colliderHeight += actionItem.GetComponent<UIWidget> ().height;
			}
		} 

		int colliderWidth = gameObject.GetComponent<UISprite>().width;	
		
		// Update collider
		BoxCollider collider = gameObject.GetComponent<BoxCollider>();
		collider.size = new Vector3 (colliderWidth, colliderHeight, 0);
		// Shifted right by half the width and down so the box starts at the sprite's top edge and
		// reaches over the items below. For example, a sprite 100 high plus one item 50 high gives
		// a centre y of 25.
		collider.center = new Vector3 (colliderWidth/2, -colliderHeight/2+gameObject.GetComponent<UISprite>().height, 0);
	}

	void Update () {
	}
}
