// Stand-in for Unity's Renderer: its materials (copied per renderer on first .material use), enabled state and world bounds.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool instanced;
        MaterialPropertyBlock block;

        public bool enabled { get; set; } = true;

        internal override Component ComponentCopy()
        {
            Renderer copy = (Renderer)base.ComponentCopy();
            copy.shared = (Material[])shared.Clone();
            copy.instanced = false;
            return copy;
        }

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                if (shared.Length == 0)
                    shared = new Material[1];
                shared[0] = value;
                instanced = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set
            {
                shared = value == null ? new Material[0] : (Material[])value.Clone();
                instanced = false;
            }
        }

        // The first use gives this renderer its own copies, named "<name> (Instance)", as Unity does.
        public Material material => materials.Length > 0 ? shared[0] : null;

        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    for (int i = 0; i < shared.Length; i++)
                        if (shared[i] != null)
                            shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
                    instanced = true;
                }
                return (Material[])shared.Clone();
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block = properties == null ? null : new MaterialPropertyBlock(properties);
        }

        // Copies the values set on this renderer into properties (none when no block was set).
        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Clear();
            if (block != null)
                foreach (var pair in block.values)
                    properties.values[pair.Key] = pair.Value;
        }

        // The mesh's bounds carried into world space by the transform.
        public Bounds bounds
        {
            get
            {
                // Every renderer kind reads a MeshFilter here, so a LineRenderer,
                // SkinnedMeshRenderer or ParticleSystemRenderer without one gives a zero-size box
                // at its position; Unity bounds those by their line points, skin or particles.
                MeshFilter filter = GetComponent<MeshFilter>();
                Mesh mesh = filter != null ? filter.sharedMesh : null;
                if (mesh == null)
                    return new Bounds(transform.position, Vector3.zero);
                Bounds local = mesh.bounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Bounds world = new Bounds(m.MultiplyPoint3x4(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    world.Encapsulate(m.MultiplyPoint3x4(corner));
                }
                return world;
            }
        }
    }
}
