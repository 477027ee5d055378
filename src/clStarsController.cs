/*
 * Shows the first starsCount star objects and hides the rest. For example, 2 out of 3 shows
 * indices 0 and 1. A count below zero or above the array length leaves every star hidden.
 */
using UnityEngine;

public class clStarsController : MonoBehaviour
{
    public GameObject[] stars;

	void Start ()
    {
	    
	}
	
	void Update ()
    {
	    
	}

    public void SetStarsCount(int starsCount)
    {
        foreach(GameObject star in stars)
        {
            star.SetActive(false);
        }

        if (starsCount < 0 || starsCount > stars.Length)
        {
            return;
        }

        for (int i = 0; i < starsCount; ++i)
        {
            stars[i].SetActive(true);
        }
    }
}
