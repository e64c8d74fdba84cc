/*
 * Spins this coin about its own forward axis at 90 degrees per second. When a collider tagged
 * Player enters its trigger, it spawns coinAnimation at the coin, turned toward the main camera
 * and scaled by fxScale, then destroys the coin.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinControl : MonoBehaviour
{
    [SerializeField]
    private GameObject coinAnimation;
    [SerializeField]
    private float fxScale = 2;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(Vector3.forward * 90 * Time.deltaTime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            GameObject fx = Instantiate(coinAnimation, transform.position, Quaternion.identity);
            fx.transform.LookAt(Camera.main.transform.position);
            fx.transform.localScale *= fxScale;
            Destroy(this.gameObject);
        }
    }
}
