/*
 * Applies a simple lift and drag to the nearest Rigidbody found by walking up from this object
 * through its parents. Start finds that body and derives the drag coefficient once. Each physics
 * step then scales both forces by the squared speed; it skips the step while time is stopped, and
 * the body gets no force while it is kinematic.
 */
using UnityEngine;

public class IRDSWing : MonoBehaviour
{
	private Rigidbody parentRigidbody;
	public float area = 1f,angle = 1f,airDensity = 1.23f;

	public float dragCoefficient;
	/// <summary>
	/// dragCoefficient is derived only in Start, so later changes through SetLiftCoefficient alter
	/// lift but not drag.
	/// </summary>
	public float GetLiftCoefficient() 
	{
		return liftCoefficient;
	}

	public void SetLiftCoefficient (float Value)
	{
		liftCoefficient = Value;
	}

	public float liftCoefficient;

	void Start ()
	{
		//Find parent rigidbody
		Transform transf = transform;
		// Stops at the first Rigidbody on this object or an ancestor; if none is found,
		// FixedUpdate does nothing.
		while (transf != null && transf.GetComponent<Rigidbody> () == null)
			transf = transf.parent;		
		if (transf != null) 
		{
			parentRigidbody = transf.GetComponent<Rigidbody> ();
		}

		//Compute drag coefficient
		dragCoefficient = Mathf.Abs (liftCoefficient*liftCoefficient * angle * angle) / Mathf.PI;
	}

	void FixedUpdate ()
	{
		if (Time.timeScale != 0 && parentRigidbody != null)
		{
			//Compute local velocity at wing
			Vector3 localVelocity = parentRigidbody.transform.InverseTransformDirection (parentRigidbody.velocity);

			//Compute magnitudes
			var sqrSpeed = parentRigidbody.velocity.sqrMagnitude;
			float dragMagnitude = 0.5f * area * airDensity * dragCoefficient * sqrSpeed;
			// For example, area 1, density 1.23, lift coefficient 2, angle 1 and a speed of 20
			// give 0.5 × 1.23 × 2 × 400 = 492, applied along the wing's up axis at the wing's
			// position.
			float liftMagnitude = angle * 0.5f * area * airDensity * liftCoefficient * sqrSpeed;

			//Apply forces
			if (!parentRigidbody.isKinematic) {
				parentRigidbody.AddForceAtPosition (liftMagnitude * transform.up, transform.position);

			}
			if (!parentRigidbody.isKinematic) {
				parentRigidbody.AddForce (dragMagnitude * -parentRigidbody.velocity.normalized);
			}
		}
	}
}
