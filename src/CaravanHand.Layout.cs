using UnityEngine;

public partial class CaravanHand
{
	// How much nearer the camera (along -z) each slot lies than the one before it.
	const float DepthSpacing = 0.01f;

	// The world offset from the hand's position, and the world rotation, of a slot in a fan of
	// count cards: CardSpacing apart along an arc of HandRadius whose centre lies below the hand,
	// each card turned along the arc, later slots on top. Without a radius the fan is a straight row.
	void getCardTransform(int slot, int count, out Vector3 position, out Quaternion rotation)
	{
		float along = (slot - (count - 1) * 0.5f) * CardSpacing;
		Vector3 offset;
		float angle = 0f;
		if (HandRadius > 0f)
		{
			float radians = along / HandRadius;
			offset = new Vector3(HandRadius * Mathf.Sin(radians), HandRadius * (Mathf.Cos(radians) - 1f), 0f);
			angle = -radians * Mathf.Rad2Deg;
		}
		else
		{
			offset = new Vector3(along, 0f, 0f);
		}
		offset.z = -slot * DepthSpacing;
		position = transform.rotation * offset;
		rotation = transform.rotation * Quaternion.AngleAxis(angle, Vector3.forward);
	}
}
