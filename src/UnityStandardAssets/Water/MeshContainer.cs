using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class MeshContainer
    {
        public Mesh mesh;
        public Vector3[] vertices;
        public Vector3[] normals;


        /// <summary>
        /// Copies the vertex and normal arrays once, so they can be edited and then written back by
        /// Update.
        /// </summary>
        public MeshContainer(Mesh m)
        {
            mesh = m;
            vertices = m.vertices; // cache vertices.
            normals = m.normals; // cache normals.
        }

        public void Update()
        { 
            // apply cached normals to mesh (we do not really need to do this usually).
            mesh.vertices = vertices; 
            mesh.normals = normals;
        }

    }
}
