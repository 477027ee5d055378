/*
 * Displays one level button with its number and star rating. lockLevel swaps to the locked
 * background, hides every star and the number, and sets the locked flag that the level select
 * controller checks on click.
 */
using UnityEngine;

public class clSelectLevelItem : MonoBehaviour
{
    public GameObject[] stars;
    public dfLabel levelIdLabel;

    public int levelId;
    public bool locked = false;

    /// <summary>
    /// Items created in code already got SetLevelId, so this only re-applies the stored id to the
    /// label.
    /// </summary>
    void Start ()
    {
        SetLevelId(levelId);
	}
	
	void Update ()
    {
	}

    public void SetStars(int starsCount)
    {
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetActive(false);
        }

        // Only the single object at index starsCount is shown, so each entry stands for a whole
        // rating. -1 or any out-of-range count hides them all.
        if (starsCount >= 0 && starsCount < stars.Length)
        {
            stars[starsCount].SetActive(true);
        }
    }

    public void SetLevelId(int levelId)
    {
        this.levelId = levelId;
        levelIdLabel.Text = levelId.ToString();
    }

    public void lockLevel()
    {
        locked = true;
        
        dfPanel panel = this.GetComponent<dfPanel>();
        panel.BackgroundSprite = "sl_level_bg_locked";

        SetStars(-1);
        levelIdLabel.gameObject.SetActive(false);
    }
}
