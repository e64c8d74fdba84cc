/*
 * Merges mesh pieces into fewer meshes when the scene starts. Start hands each grandchild to
 * CombineMeshes, which bakes every MeshFilter under it into one new mesh on that grandchild, hides
 * the sources and adds a collider and renderer. A second path works in two steps: IterateChildren
 * first fills meshInstances with groups keyed by material name, and also by object name when
 * combineByName is set. Optimize then merges each group into its first member.
 */
using System.Collections.Generic;
using UnityEngine;

public class MeshOptimizer : MonoBehaviour
{
    [SerializeField]
    private bool combineByName = true;
    [SerializeField]
    private bool combineSubmeshes = true;
    /// <summary>
    /// One merge group, holding each MeshFilter whose material name, and object name under
    /// combineByName, matched the first member added.
    /// </summary>
    struct MeshInstance
    {
        public string materialName;
        public string objectName;
        public List<MeshFilter> meshes;
    }
    private List<MeshInstance> meshInstances = new List<MeshInstance>();

    void Start()
    {
        // Only grandchildren are combined; each call gathers the MeshFilters under that
        // grandchild.
        foreach (Transform parent in transform)
        {
            foreach (Transform child in parent) 
            {
                CombineMeshes(child.gameObject);
            }
        }
    }

    void CombineMeshes(GameObject obj)
    {
        Vector3 originalPos = obj.transform.position;
        // The grandchild is parked at the origin so the baked world matrices place vertices
        // relative to its position. Restoring it afterwards carries the merged mesh back to where
        // the parts stood.
        obj.transform.position = Vector3.zero;

        // Create new mesh
        MeshFilter[] allMeshes = obj.GetComponentsInChildren<MeshFilter>();
        CombineInstance[] combine = new CombineInstance[allMeshes.Length];
        
        for (int j = 0; j < allMeshes.Length; j++)
        {
            combine[j].mesh = allMeshes[j].sharedMesh;
            combine[j].transform = allMeshes[j].transform.localToWorldMatrix;
            allMeshes[j].gameObject.SetActive(false);
        }
        
        // assign new mesh
        obj.AddComponent<MeshFilter>().mesh = new Mesh();
        // With combineSubmeshes true, the parts merge into a single submesh, so the one material
        // assigned below covers them all.
        obj.transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, combineSubmeshes);

        // Reactivates obj, which the loop above hides whenever it carries one of the gathered
        // MeshFilters itself.
        obj.transform.gameObject.SetActive(true);

        obj.transform.position = originalPos;

        obj.AddComponent<MeshCollider>();
        // The material comes from the first gathered MeshFilter's object, so that object needs a
        // MeshRenderer.
        obj.AddComponent<MeshRenderer>().material = allMeshes[0].gameObject.GetComponent<MeshRenderer>().material;
    }
    
    void Optimize()
    {
        foreach (MeshInstance meshInstance in meshInstances)
        {
            MeshFilter[] allMeshes = meshInstance.meshes.ToArray();

            CombineInstance[] combine = new CombineInstance[allMeshes.Length];

            for (int i=0; i<allMeshes.Length; i++)
            {
                combine[i].mesh = allMeshes[i].sharedMesh;
                // Into the first member's local space, since its MeshFilter draws the result.
                combine[i].transform = allMeshes[0].transform.worldToLocalMatrix * allMeshes[i].transform.localToWorldMatrix;

                // Every member is hidden, the first included; the first is switched back on once
                // it holds the merged mesh.
                allMeshes[i].gameObject.SetActive(false);
            }
            
            // The first member keeps its transform and renderer and only its mesh is replaced, so
            // its material draws the whole group.
            meshInstance.meshes[0].gameObject.GetComponent<MeshFilter>().mesh = new Mesh();
            meshInstance.meshes[0].gameObject.GetComponent<MeshFilter>().mesh.CombineMeshes(combine, combineSubmeshes);

            meshInstance.meshes[0].gameObject.SetActive(true);
        }
    }
    
    void IterateChildren(Transform parent)
    {
        foreach (Transform child in parent)
        {
            string name = child.name;

            MeshFilter meshFilter = child.GetComponent<MeshFilter>();
            MeshRenderer meshRenderer = child.GetComponent<MeshRenderer>();

            if (meshFilter != null && meshRenderer != null)
            {
                bool exists = false;
                // MeshInstance is a struct, so the loop variable is a copy, but meshes is a shared
                // List, so the Add below lands in the stored group.
                foreach (MeshInstance meshInstance in meshInstances)
                {
                    if (combineByName)
                    {
                        if (name == meshInstance.objectName && meshRenderer.material.name == meshInstance.materialName)
                        {
                            meshInstance.meshes.Add(meshFilter);
                            exists = true;
                            break;
                        }
                    } 
                    else
                    {
                        if (meshRenderer.material.name == meshInstance.materialName)
                        {
                            meshInstance.meshes.Add(meshFilter);
                            exists = true;
                            break;
                        }
                    }
                }

                if (!exists)
                {
                    MeshInstance meshInstance;
                    meshInstance.materialName = meshRenderer.material.name;
                    meshInstance.objectName = name;
                    meshInstance.meshes = new List<MeshFilter>();
                    meshInstance.meshes.Add(meshFilter);

                    meshInstances.Add(meshInstance);
                }
            }
            // Recursion runs for every child, renderable or not, so the whole subtree is grouped
            // depth first.
            IterateChildren(child);
        }
    }
}
