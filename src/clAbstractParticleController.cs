/*
 * Puts the particle system's renderer on the Foreground sorting layer at sortingOrder during
 * Awake.
 */
using UnityEngine;

public class clAbstractParticleController : MonoBehaviour
{
    public int sortingOrder = 2;

    void Awake()
    {
        particleSystem.renderer.sortingLayerName = "Foreground";
        particleSystem.renderer.sortingOrder = sortingOrder;
    }

	void Update ()
    {
	}
}
