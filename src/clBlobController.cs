/*
 * Drives a blob's shader animation and forwards its clicks. Clicks go to the game controller found
 * by tag in Start, through OnClickCell. Dissolve disables the collider, switches glow off with -1
 * and stamps the dissolve start time. While a start time in the material is positive, Update feeds
 * it the elapsed time.
 */
using UnityEngine;
using System;

public class clBlobController : MonoBehaviour
{
    public GameObject dissolveEffect;
    public GameObject selectedEffect;

    protected clGameController gameController;

    void Start ()
    {
        gameController = GameObject.FindGameObjectWithTag(clTags.GAME_CONTROLLER).GetComponent<clGameController>();
    }
    
	void Update ()
    {
        float glowTime = gameObject.renderer.material.GetFloat("_StartTimeGlow");
        if (glowTime > 0)
        {
            // Glow loops every 1.5 seconds: 2.25 s elapsed gives 1.5, and Frac leaves 0.5.
            gameObject.renderer.material.SetFloat("_CurrentGlowTime", Frac((Time.timeSinceLevelLoad - glowTime) / 1.5f));
        }

        float dissolveTime = gameObject.renderer.material.GetFloat("_StartTimeDissolve");
        if (dissolveTime > 0)
        {
            // Dissolve progress is not wrapped; it grows by 3 per second, reaching 1 after a third
            // of a second.
            gameObject.renderer.material.SetFloat("_CurrentDissolveTime", (Time.timeSinceLevelLoad - dissolveTime) * 3.0f);
        }
	}

    public void OnMouseDown()
    {
        gameController.OnClickCell(gameObject);
    }

    public void Dissolve()
    {
        // Without the collider, OnMouseDown no longer fires, so a dissolving blob cannot be
        // clicked again.
        gameObject.GetComponent<CircleCollider2D>().enabled = false;
        gameObject.renderer.material.SetFloat("_StartTimeGlow", -1);
        gameObject.renderer.material.SetFloat("_StartTimeDissolve", Time.timeSinceLevelLoad);

        if (selectedEffect != null)
        {
            selectedEffect.SetActive(false);
        }
        
        if (dissolveEffect)
        {
            dissolveEffect.SetActive(true);
        }
    }

    public void DestroyObject()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Math.Truncate rounds toward zero, so the sign is kept: 2.75 gives 0.75, -1.25 gives -0.25.
    /// </summary>
    public static float Frac(float value)
    {
        return value - (float)Math.Truncate(value);
    }
}
