using UnityEngine;

public class CloudRenderTarget : MonoBehaviour
{
    [SerializeField] private Transform sourceCamera;
    [SerializeField] private Transform character;
    [SerializeField] private float padding = 5f;
    [SerializeField] private float velocity = 0.5f;

    void Update()
    {
        if (character != null)
        {
            Vector3 charMove = character.GetComponent<PlayerMovement>().GetWorldMove();

            //Necessary to check that the camera is not being reversed when the player is slowing to a stop
            if ((character.GetComponent<PlayerMovement>().GetDeltaMoved() / Time.deltaTime).magnitude >= padding)
            {
                charMove *= velocity;
                // Remaps axes: x is negated, and the world z and y moves drive camera y and z.
                sourceCamera.position += new Vector3(-charMove.x, charMove.z, charMove.y);
            }
        }
    }
}
