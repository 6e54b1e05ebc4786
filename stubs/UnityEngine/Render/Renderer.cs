// Stand-in for the Unity engine: Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer, MeshFilter, Skybox
// (materials with per-renderer instances, enabled state, world bounds; nothing is drawn).
using UnityEngine.Rendering;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private bool m_Enabled = true;
		private Material[] m_Materials = new Material[0];

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }

		// `show`: a renderer switched off is not seen
		internal override string DriverShow() => m_Enabled ? null : "[hidden]";

		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

		public Material sharedMaterial
		{
			get => m_Materials.Length > 0 ? m_Materials[0] : null;
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[] { value };
				else
				{
					Material[] copy = (Material[])m_Materials.Clone();
					copy[0] = value;
					m_Materials = copy;
				}
			}
		}

		public Material[] sharedMaterials
		{
			get => (Material[])m_Materials.Clone();
			set => m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
		}

		// reading .material gives this renderer its own copy, named "<name> (Instance)", as in Unity
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0 || m_Materials[0] == null)
				{
					sharedMaterial = Material.CreateDefault();
				}
				Material[] copy = (Material[])m_Materials.Clone();
				copy[0] = Instanced(copy[0]);
				m_Materials = copy;
				return m_Materials[0];
			}
			set => sharedMaterial = value;
		}

		public Material[] materials
		{
			get
			{
				Material[] copy = (Material[])m_Materials.Clone();
				for (int i = 0; i < copy.Length; i++)
				{
					if (copy[i] != null) copy[i] = Instanced(copy[i]);
				}
				m_Materials = copy;
				return (Material[])m_Materials.Clone();
			}
			set => sharedMaterials = value;
		}

		private Material Instanced(Material shared)
		{
			if (shared.m_InstanceOwnerId == GetInstanceID()) return shared;
			Material instance = new Material(shared);
			instance.name = shared.name + " (Instance)";
			instance.m_InstanceOwnerId = GetInstanceID();
			return instance;
		}

		// the local-space box this renderer covers, if any
		internal virtual bool GetLocalBounds(out Bounds local)
		{
			local = new Bounds();
			return false;
		}

		public Bounds bounds => GetWorldBounds();

		// the world box of the local box's 8 corners
		internal virtual Bounds GetWorldBounds()
		{
			if (transform == null) return new Bounds();
			if (!GetLocalBounds(out Bounds local)) return new Bounds(transform.position, Vector3.zero);
			return Bounds.Transform(transform.localToWorldMatrix, local);
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override bool GetLocalBounds(out Bounds local)
		{
			MeshFilter filter = gameObject != null ? (MeshFilter)gameObject.FindComponent(typeof(MeshFilter)) : null;
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			if (mesh == null)
			{
				local = new Bounds();
				return false;
			}
			local = mesh.bounds;
			return true;
		}
	}

	public class SkinnedMeshRenderer : Renderer
	{
		private Mesh m_SharedMesh;

		public Mesh sharedMesh { get => m_SharedMesh; set => m_SharedMesh = value; }

		internal override bool GetLocalBounds(out Bounds local)
		{
			if (m_SharedMesh == null)
			{
				local = new Bounds();
				return false;
			}
			local = m_SharedMesh.bounds;
			return true;
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		internal override bool GetLocalBounds(out Bounds local)
		{
			if (sprite == null)
			{
				local = new Bounds();
				return false;
			}
			local = sprite.bounds;
			return true;
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_SharedMesh;
		private bool m_MeshInstanced;

		public Mesh sharedMesh
		{
			get => m_SharedMesh;
			set
			{
				m_SharedMesh = value;
				m_MeshInstanced = false;
			}
		}

		// reading .mesh gives this filter its own copy of a shared mesh, as in Unity
		public Mesh mesh
		{
			get
			{
				if (m_SharedMesh == null)
				{
					m_SharedMesh = new Mesh();
					m_MeshInstanced = true;
				}
				else if (!m_MeshInstanced)
				{
					Mesh copy = m_SharedMesh.Copy();
					copy.name = m_SharedMesh.name + " Instance";
					m_SharedMesh = copy;
					m_MeshInstanced = true;
				}
				return m_SharedMesh;
			}
			set
			{
				m_SharedMesh = value;
				m_MeshInstanced = true;
			}
		}
	}

	public sealed class Skybox : Behaviour
	{
		public Material material { get; set; }
	}
}
