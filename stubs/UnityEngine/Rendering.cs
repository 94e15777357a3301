// Stand-in for Unity's camera, canvas, sprites, textures, meshes, sound and particles: plain values that
// keep the state the game sets. Nothing is drawn or played. Not the engine.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float h = orthographicSize, w = h * Screen.width / Screen.height;
			return transform.position + transform.right * ((p.x - 0.5f) * 2f * w) + transform.up * ((p.y - 0.5f) * 2f * h) + transform.forward * p.z;
		}
	}

	public sealed class Canvas : Behaviour { }

	public sealed class Texture2D : Object
	{
		public int width { get; }
		public int height { get; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
		/// <summary>
		/// The pixel is dropped in this stub, unlike Unity, which stores it for Apply to upload.
		/// </summary>
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}

	public enum TextureFormat { ARGB32 }

	public sealed class Sprite : Object
	{
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect, name = texture.name };
	}

	public static class GUI
	{
		public static Color color;
		public static void DrawTexture(Rect position, Texture2D image) { }
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public int[] triangles = new int[0];
		public Vector2[] uv = new Vector2[0];
		public void RecalculateNormals() { }
		public void Optimize() { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh = new Mesh();

		internal override Object Clone()
		{
			var c = (MeshFilter)base.Clone();
			c.mesh = new Mesh { vertices = (Vector3[])mesh.vertices.Clone(), triangles = (int[])mesh.triangles.Clone(), uv = (Vector2[])mesh.uv.Clone() };
			return c;
		}
	}

	public sealed class Material : Object { }

	public sealed class MeshRenderer : Component
	{
		public Material material;
	}

	public sealed class AudioClip : Object { }

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Pause() => isPlaying = false;
		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip clip) => isPlaying = true;
	}

	public sealed class ParticleSystem : Component
	{
		public bool enableEmission = true;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public sealed class GUIText : Behaviour
	{
		public string text;
	}
}
