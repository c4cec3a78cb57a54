// Stand-in for Unity's MeshFilter: the mesh of a GameObject; .mesh gives this filter its own copy on first use.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        Mesh shared;
        bool owned;

        internal override Component ComponentCopy()
        {
            MeshFilter copy = (MeshFilter)base.ComponentCopy();
            copy.owned = false;
            return copy;
        }

        public Mesh sharedMesh
        {
            get { return shared; }
            set
            {
                shared = value;
                owned = false;
            }
        }

        public Mesh mesh
        {
            get
            {
                if (shared == null)
                    shared = new Mesh();
                else if (!owned)
                {
                    Mesh copy = (Mesh)shared.CloneObject(null);
                    copy.name = shared.name + " Instance";
                    shared = copy;
                }
                owned = true;
                return shared;
            }
            set
            {
                shared = value;
                owned = true;
            }
        }
    }
}
