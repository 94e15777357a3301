// Stand-in for Unity's physics: no solver. Raycasts find nothing, collisions come from the host, and a
// non-kinematic Rigidbody integrates its own forces, gravity and drag each fixed step, kept at y >= 0. Not the engine.
namespace UnityEngine
{
	public enum ForceMode { Acceleration, Impulse }

	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			// Always false in this stub, unlike Unity, which tests the ray against the colliders
			// in the scene.
			return false;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
	}

	public sealed class PhysicMaterial : Object { }

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public PhysicMaterial material;
	}

	public sealed class Collision
	{
		internal Collision(GameObject other) { gameObject = other; collider = other.GetComponent<Collider>(); }
		public GameObject gameObject { get; }
		public Transform transform => gameObject.transform;
		public Collider collider { get; }
	}

	public sealed class Rigidbody : Component
	{
		public float drag;
		public float angularDrag = 0.05f;
		public bool isKinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;

		public void AddForce(Vector3 force, ForceMode mode) => velocity += mode == ForceMode.Impulse ? force : force * Time.deltaTime;
		public void AddTorque(Vector3 torque, ForceMode mode) => angularVelocity += mode == ForceMode.Impulse ? torque : torque * Time.deltaTime;
		public bool IsSleeping() => false;
		public void WakeUp() { }

		internal void Step(float dt)
		{
			if (isKinematic) return;
			velocity += Vector3.up * (-9.81f * dt);
			velocity *= Mathf.Max(0f, 1f - drag * dt);
			angularVelocity *= Mathf.Max(0f, 1f - angularDrag * dt);
			Vector3 p = transform.position + velocity * dt;
			if (p.y < 0f) { p.y = 0f; if (velocity.y < 0f) velocity.y = 0f; }
			transform.position = p;
			float w = angularVelocity.magnitude;
			if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
		}
	}
}
