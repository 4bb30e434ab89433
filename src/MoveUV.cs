/*
 * Scrolls the main texture by setting its offset to MoveSpeed times elapsed time, which gives a
 * constant scroll rate.
 */
using UnityEngine;

public class MoveUV : MonoBehaviour
{
    public Vector2 MoveSpeed;
    Material mat;
    void Awake()
    {
        // Renderer.material returns a per-renderer instance, so other objects sharing the asset do
        // not scroll.
        mat = GetComponent<Renderer>().material;
    }
	
	void Update ()
    {
	    if (mat != null)
        {
            mat.SetTextureOffset("_MainTex", MoveSpeed * Time.time);
        }
	}
}
