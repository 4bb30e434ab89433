/*
 * A collectible: when a Player-tagged collider enters its trigger, it spawns petals, counts
 * itself, plays the pickup sound and destroys itself.
 */
using UnityEngine;

public class CherryBlossom : MonoBehaviour
{
    public GameObject PetalParticlePrefab;

    public void OnTriggerEnter(Collider col)
    {
        if (col.tag == "Player")
        {
            Instantiate(PetalParticlePrefab, transform.position, Quaternion.identity);
            GameManager.ins.BlossomCounter++;
            GameManager.ins.PlayPickupSound();
            Destroy(this.gameObject);
        }
    }
}
