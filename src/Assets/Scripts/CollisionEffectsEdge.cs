using UnityEngine;

public partial class CollisionEffects {
	// The two ends of one side of the box (counter-clockwise) and the side's normal into the box (edge particles emit along their up, set to its opposite).
	void GetEdge(Rect box, Edge edge, out Vector2 edgeA, out Vector2 edgeB, out Vector2 up) {
		switch(edge) {
			case Edge.Top:
				edgeA = new Vector2(box.xMax, box.yMax);
				edgeB = new Vector2(box.xMin, box.yMax);
				up = Vector2.down;
				break;
			case Edge.Bottom:
				edgeA = new Vector2(box.xMin, box.yMin);
				edgeB = new Vector2(box.xMax, box.yMin);
				up = Vector2.up;
				break;
			case Edge.Right:
				edgeA = new Vector2(box.xMax, box.yMin);
				edgeB = new Vector2(box.xMax, box.yMax);
				up = Vector2.left;
				break;
			default:
				edgeA = new Vector2(box.xMin, box.yMax);
				edgeB = new Vector2(box.xMin, box.yMin);
				up = Vector2.right;
				break;
		}
	}
}
