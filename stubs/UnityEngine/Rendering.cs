// Stand-in for Unity's renderers, SortingGroup, Animator and AudioSource: they keep the state the game sets; nothing is
// drawn, animated or heard.
namespace UnityEngine
{
	public class Renderer : Component
	{
		/// <summary>The stand-in's extent of the mesh or sprite in its own units (Unity's quad is 1 x 1).</summary>
		public Vector2 size = Vector2.one;
		public int sortingOrder;
		[SerializeField]
		Material m_Material;

		/// <summary>Its own material, made on first use.</summary>
		public Material material
		{
			get { return m_Material ?? (m_Material = new Material { name = name }); }
			set { m_Material = value; }
		}

		/// <summary>The world box around its extent, centred on its position.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(System.Math.Abs(size.x * scale.x), System.Math.Abs(size.y * scale.y), 0));
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		[SerializeField]
		Vector3[] m_Positions = new Vector3[0];

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { System.Array.Resize(ref m_Positions, value); }
		}

		public void SetPositions(Vector3[] positions)
		{
			System.Array.Copy(positions, m_Positions, System.Math.Min(positions.Length, m_Positions.Length));
		}

		public Vector3 GetPosition(int index)
		{
			return m_Positions[index];
		}
	}

	/// <summary>Keeps the trigger last set and not reset since (the console's tree shows it).</summary>
	public class Animator : Behaviour
	{
		internal string Trigger;

		public void SetTrigger(string name)
		{
			Trigger = name;
		}

		public void ResetTrigger(string name)
		{
			if (Trigger == name)
			{
				Trigger = null;
			}
		}
	}

	public enum AudioRolloffMode
	{
		Logarithmic, Linear, Custom
	}

	/// <summary>Plays from Play until Stop (clips have no length here); it starts on enable when playOnAwake and it has a clip.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public bool playOnAwake = true;
		public float spatialBlend;
		public float dopplerLevel = 1;
		public float minDistance = 1;
		public float maxDistance = 500;
		public AudioRolloffMode rolloffMode;

		public bool isPlaying { get; private set; }

		void OnEnable()
		{
			if (playOnAwake && clip != null)
			{
				Play();
			}
		}

		void OnDisable()
		{
			Stop();
		}

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}

namespace UnityEngine.Rendering
{
	public class SortingGroup : Behaviour
	{
		public int sortingOrder;
	}
}
