/*
 * Keeps a set number of cloud instances drifting along local x beneath this object, which itself
 * turns about y on each physics step. Start reads the marker positions and scatters the first
 * clouds across the field. FixedUpdate moves each cloud and fades it in up to maxSolidness. Once a
 * cloud passes the end x it fades out, is destroyed, and spawnCloud puts a replacement behind the
 * start.
 */
using System.Collections.Generic;
using UnityEngine;


public class CloudDynamics : MonoBehaviour
{
    public List<Transform> cloudPrefabs;
    public int numberOfClouds = 5;				// number of clouds total to respawn
    public float scaleMagnitude = 600f;
    public float maxHeightDisplacement = 10f;
    public Transform startPoint;					// game object denoting west cloud origin
    public Transform endPoint;						// game object denoting east cloud origin
    public float meanVelocity = 0.1f;
    public float maxSolidness = 0.8f;
    /// <summary>
    /// Alpha change per fixed step; with 0.1 and maxSolidness 0.8, a respawned cloud takes eight
    /// steps to become fully solid.
    /// </summary>
    public float fadeSpeed = 0.1f;
    /// <summary>
    /// Degrees per fixed step that the whole field turns about its y axis, carrying every cloud
    /// with it.
    /// </summary>
    public float rotationVelocity = 0.2f;

    private List<Transform> currentClouds = new List<Transform>();				// current clouds in the field
    private Vector3 startingPosition;						// initial vector of startPoint
    private Vector3 endingPosition;							// initial vector of endPoint
    private float width;								// thickness of the z-axis plane
    private Vector3 normalizedDirection;						// normal/unit vector of the x, z components of the start/end points

    //Standard Start
    void Start()
    {
        // The markers are read only once, so moving them later has no effect.
        startingPosition = startPoint.localPosition;
        endingPosition = endPoint.localPosition;
        width = startPoint.localScale.z;
        // Only the x difference is used, so clouds drift along local x alone. The exit check in
        // FixedUpdate assumes endPoint has the larger x.
        normalizedDirection = new Vector3(endingPosition.x - startingPosition.x, 0, 0).normalized;
        for (int i = 0; i < numberOfClouds; i++)
        {
            spawnCloud(false);
        }
    }

    void FixedUpdate()
    {

        transform.Rotate(new Vector3(0, rotationVelocity, 0));
        for (int i = 0; i < currentClouds.Count; i++)
        {
            Transform cloud = currentClouds[i];
            // The step is per fixed update and is not scaled by time.
            cloud.localPosition += normalizedDirection * meanVelocity;
            if (cloud.localPosition.x >= endingPosition.x)
            {
                // A cloud past the exit line keeps moving while its alpha drops by fadeSpeed each
                // step; Renderer.material gives each cloud its own material copy, so only this
                // cloud fades.
                cloud.GetComponent<Renderer>().material.color = new Color(cloud.GetComponent<Renderer>().material.color.r, cloud.GetComponent<Renderer>().material.color.g, cloud.GetComponent<Renderer>().material.color.b, cloud.GetComponent<Renderer>().material.color.a - fadeSpeed);
                if (cloud.GetComponent<Renderer>().material.color.a <= 0)
                {
                    currentClouds.Remove(cloud);
                    // The next cloud has moved into index i, so i is visited again.
                    i--;
                    Destroy(cloud.gameObject);

                    // The replacement is appended to the list, so this same pass also moves it,
                    // and the count stays at numberOfClouds.
                    spawnCloud(true);
                }
            }
            else if (cloud.GetComponent<Renderer>().material.color.a <= maxSolidness)
            {
                // Fades the cloud in, capped at maxSolidness.
                cloud.GetComponent<Renderer>().material.color = new Color(cloud.GetComponent<Renderer>().material.color.r, cloud.GetComponent<Renderer>().material.color.g, cloud.GetComponent<Renderer>().material.color.b, Mathf.Min(cloud.GetComponent<Renderer>().material.color.a + fadeSpeed, maxSolidness));
            }
        }
    }

    void spawnCloud(bool respawn)
    {
        // The integer Range excludes its upper bound, so any prefab in the list can be picked.
        Transform newCloud = Instantiate(cloudPrefabs[Random.Range(0, cloudPrefabs.Count)]);
        newCloud.parent = gameObject.transform;
        currentClouds.Add(newCloud);

        newCloud.localRotation = randomRotation();
        float displacementX = randomNumber(endingPosition.x - startingPosition.x);
        float displacementY = randomNumber(maxHeightDisplacement);
        float displacementZ = randomNumber(width / 2);

        if (!respawn)
        {
            // Initial clouds are spread over the whole span from the start point and begin fully
            // solid at maxSolidness.
            newCloud.localPosition = startingPosition + new Vector3(displacementX, randomSign() * displacementY, randomSign() * displacementZ);
            newCloud.GetComponent<Renderer>().material.color = new Color(newCloud.GetComponent<Renderer>().material.color.r, newCloud.GetComponent<Renderer>().material.color.g, newCloud.GetComponent<Renderer>().material.color.b, maxSolidness);
        }
        else
        {
            // Respawned clouds appear behind the start point, up to a quarter of the span back,
            // and start invisible; with start x 0 and end x 100 they land between -25 and 0.
            newCloud.localPosition = startingPosition + new Vector3(-displacementX / 4, randomSign() * displacementY, randomSign() * displacementZ);
            newCloud.GetComponent<Renderer>().material.color = new Color(newCloud.GetComponent<Renderer>().material.color.r, newCloud.GetComponent<Renderer>().material.color.g, newCloud.GetComponent<Renderer>().material.color.b, 0);
        }

        // This local shadows the field. The draw runs up to scaleMagnitude, and any value under
        // half is raised to half: with 600, results lie from 300 to 600, and about half are
        // exactly 300.
        float scaleMagnitude = randomNumber(this.scaleMagnitude);
        scaleMagnitude = Mathf.Clamp(scaleMagnitude, this.scaleMagnitude / 2, this.scaleMagnitude);

        // The value is added to the prefab's own scale rather than replacing it.
        newCloud.localScale += new Vector3(scaleMagnitude, scaleMagnitude, scaleMagnitude);
    }

    float randomNumber(float maxBound)
    {
        return Random.value * maxBound;
    }

    Quaternion randomRotation()
    {
        return Random.rotation;
    }

    int randomSign()
    {
        // Each sign is returned with a chance of one half.
        return Random.value < 0.5 ? 1 : -1;
    }
}
