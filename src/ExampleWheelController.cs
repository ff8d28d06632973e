/*
 * Spins a Rigidbody about its local X axis with the arrow keys and feeds the clamped spin rate to
 * a motion shader property.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour 
{

	public float acceleration;
	public Renderer motionVectorRenderer;

	Rigidbody _rigidbody;

	void Start ()
	{
		_rigidbody = GetComponent<Rigidbody>();
		_rigidbody.maxAngularVelocity = 100f;
	}

	void Update ()
	{
		if (Input.GetKey(KeyCode.UpArrow)) {
			_rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0f, 0f), ForceMode.Acceleration);
		} else if (Input.GetKey(KeyCode.DownArrow)) {
			_rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0f, 0f), ForceMode.Acceleration);
		}
		
		// Example: an angular velocity x of -40 gives 0.4, which is then clamped to 0.25.
		float velocity = - _rigidbody.angularVelocity.x / 100f;
		
		if (motionVectorRenderer)
			motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(velocity, -0.25f, 0.25f));
	}

	static class Uniforms
	{
		/// <summary>
		/// The property ID is computed once instead of looking up the name every frame.
		/// </summary>
		internal static readonly int _MotionAmount = Shader.PropertyToID("_MotionAmount");
	}
} 
