/*
 * Static helpers that tidy a level built from the children of a given Transform. They hide or
 * un-shadow children picked by name fragment, deactivate children sharing a position, and mark
 * stacked columns static or strip their colliders. The column helpers match each child's position
 * against candidate heights 0 to 7 times step. The match index is passed to GetChild because the
 * position list is filled in child order.
 */
using System.Collections.Generic;
using UnityEngine;

public class Misc
{
    public static void HideStones(Transform cube)
    {
        int counter = 0;
        foreach (Transform child in cube)
        {
            // Name fragments are matched case-sensitively anywhere in the name.
            if (child.name.Contains("one") && !child.name.Contains("sugar"))
            {
                child.gameObject.SetActive(false);
                counter++;
            }
        }
    }
    public static void DisableGroundShadowCasting(Transform cube)
    {
        int counter = 0;
        foreach (Transform child in cube)
        {
            if (child.name.Contains("op") || child.name.Contains("ottom"))
            {
                MeshRenderer meshRenderer = child.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    counter++;
                    meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
        }
    }

    public static void SetStackedStatic(Transform ground, float step)
    {
        int counter = 0;
        List<Vector3> transforms = new List<Vector3>();
        foreach (Transform child in ground)
        {
            transforms.Add(child.position);
        }
        foreach (Transform child in ground)
        {
            List<Vector3> columns = new List<Vector3>();
            // Eight candidate heights share the child's x and z; with step 2 they are 0, 2 and so
            // on up to 14. Candidates are found by exact value equality.
            for (float j = 0; j < 8; j++)
            {
                columns.Add(new Vector3(child.position.x, step * j, child.position.z));
            }

            // Only columns holding a block at height step are made static. IndexOf returns the
            // first child at a position, so later duplicates there are left alone.
            if (transforms.Contains(columns[1]))
            {
                foreach (Vector3 column in columns)
                {
                    int index = transforms.IndexOf(column);
                    if (index != -1)
                    {
                        counter++;
                        ground.GetChild(index).gameObject.isStatic = true;
                        IterateChildrenStatic(ground.GetChild(index));
                    }
                }
            }
        }
        
    }
    static void IterateChildrenStatic(Transform parent)
    {
        foreach (Transform child in parent)
        {
            child.gameObject.isStatic = true;
            IterateChildrenStatic(child);
        }
    }

    public static void OptimizeCollider(Transform ground, float step)
    {
        // columns mit kollider wegnehmen
        List<Vector3> transforms = new List<Vector3>();
        foreach (Transform child in ground)
        {
            transforms.Add(child.position);
        }
        foreach (Transform child in ground)
        {
            List<Vector3> columns = new List<Vector3>();

            // columns helper transforms
            for (float j = 0; j < 8; j++)
            {
                columns.Add(new Vector3(child.position.x, step * j, child.position.z));
            }

            foreach (Vector3 column in columns)
            {
                int index = transforms.IndexOf(column);
                if (index != -1)
                {
                    // The ground block loses only its own collider. The block at height step gets
                    // a BoxCollider 5 units tall in its own space. Each higher block loses its own
                    // collider, and both of the upper cases disable every collider below them.
                    // Each found child needs a Collider, and the one at step a BoxCollider.
                    if (column.y == 0)
                    {
                        ground.GetChild(index).transform.GetComponent<Collider>().enabled = false;
                    }
                    else if (column.y == step * 1)
                    {
                        Vector3 size = ground.GetChild(index).transform.GetComponent<BoxCollider>().size;
                        ground.GetChild(index).transform.GetComponent<BoxCollider>().size = new Vector3(size.x, 5, size.z);
                        IterateChildrenCollider(ground.GetChild(index));
                    }
                    else
                    {
                        ground.GetChild(index).transform.GetComponent<Collider>().enabled = false;
                        IterateChildrenCollider(ground.GetChild(index));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Walks the whole subtree below parent, disabling each collider found; children without one
    /// are skipped but still searched.
    /// </summary>
    static void IterateChildrenCollider(Transform parent)
    {
        foreach (Transform child in parent)
        {
            Collider collider = child.transform.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = false;
            }
            IterateChildrenCollider(child);
        }
    }

    public static void DisableDuplicates(Transform ground)
    {
        int counter = 0;
        List<Vector3> transforms = new List<Vector3>();
        foreach(Transform child in ground)
        {
            // The first child at each position stays, and every later child at the same position
            // is deactivated.
            if (transforms.Contains(child.position))
            {
                child.gameObject.SetActive(false);
                counter++;
            }
            else
            {
                transforms.Add(child.position);
            }
        }
    }
}
