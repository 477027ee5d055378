/*
 * Builds and runs the level select screen. Start logs a screen view, loads saved progress and
 * fills the coverflow scroller with pageCount pages of levelOnPageCount items, numbered
 * consecutively from 1. Items past the unlocked id are locked and the rest show their stars. One
 * indicator checkbox is created per page, and Update keeps the checked one in step with the
 * scroller. Choosing an unlocked level stores its id in the shared game state before the game
 * scene opens.
 */
using UnityEngine;
using System.Collections;

public class clSelectLevelController : MonoBehaviour
{
    GoogleAnalyticsForApps ga;

    public dfCoverflow scroller;

    public GameObject levelPagePref;
    public GameObject levelItemPref;

    public GameObject pageIndicatorPanel;
    public GameObject pageIndicatorItemPref;

    /// <summary>
    /// GetKey stays true every frame the key is held, so this flag makes sure the click sound and
    /// the scene change happen once.
    /// </summary>
    public bool closingScene = false;
    
    public int pageCount = 4;
    public int levelOnPageCount = 20;

    private ArrayList pageIndicatorItems = new ArrayList();

	void Start ()
    {
        ga = GameObject.FindGameObjectWithTag(clTags.GOOGLE_ANALYTICS).GetComponent<CGoogleAnalytics>().analytics;
        ga.TrackAppview(clGAConsts.SCREEN_LEVELS);

        Input.simulateMouseWithTouches = true;
        InitalizeSelectLevelPanel();
	}

    void InitalizeSelectLevelPanel()
    {
        //Load game state
        clGameState gameState = clGameState.getInstance();
        gameState.loadLocal();
        int unlockedLevelId = gameState.getUnlockedLevelId();

        //Generate all levels
        int levelId = 1;
        for (int i = 0; i < pageCount; i++)
        {
            GameObject levelPage = (GameObject)Instantiate(levelPagePref, Vector3.zero, Quaternion.identity);
            levelPage.transform.parent = scroller.transform;
            // ZOrder follows the loop index so pages and items keep their creation order in the
            // layout.
            levelPage.GetComponent<dfPanel>().ZOrder = i;

            for (int j = 0; j < levelOnPageCount; j++)
            {
                GameObject levelItem = (GameObject)Instantiate(levelItemPref, Vector3.zero, Quaternion.identity);
                levelItem.transform.parent = levelPage.transform;
                levelItem.GetComponent<dfPanel>().ZOrder = j;

                clSelectLevelItem item = levelItem.GetComponent<clSelectLevelItem>();
                item.SetLevelId(levelId);

                // The unlocked level itself is playable; only higher ids are locked and show no
                // stars.
                if (levelId > unlockedLevelId)
                {
                    item.lockLevel();
                }
                else
                {
                    item.SetStars(gameState.getLevelStars(levelId));
                }

                levelId++;
            }

            // Layout runs once all of the page's items are parented, so they are placed in a
            // single pass.
            levelPage.GetComponent<dfPanelFlowLayout>().PerformLayout();
        }

        //Spawn page indicators
        for (int i = 0; i < pageCount; i++)
        {
            GameObject pageIndicatorItem = (GameObject)Instantiate(pageIndicatorItemPref, Vector3.zero, Quaternion.identity);
            pageIndicatorItem.transform.parent = pageIndicatorPanel.transform;
            pageIndicatorItem.GetComponent<dfCheckbox>().ZOrder = i;

            pageIndicatorItems.Add(pageIndicatorItem.GetComponent<dfCheckbox>());
        }

        // The first page starts marked as current.
        SetActivePage(0);
    }

    public void SetActivePage(int activePageIndex)
    {
        // Exactly one indicator is checked when the index is in range. An index outside the range
        // unchecks them all.
        for (int i = 0; i < pageIndicatorItems.Count; i++)
        {
            ((dfCheckbox)pageIndicatorItems[i]).IsChecked = i == activePageIndex;
        }
    }
	
	void Update ()
    {
        if (closingScene)
        {
            return;
        }

        if (Input.GetKey(KeyCode.Escape))
        {
            closingScene = true;
            clSoundsController.Instance.PlayClick();
            clUtils.Instance.OpenScene(clScenes.MAIN_MENU_SCENE);
            return;
        }

        // Clamps the scroller index into 0 to pageCount-1. With 4 pages, -1 becomes 0 and 5
        // becomes 3.
        int itemIndex = Mathf.Max(0, Mathf.Min(pageCount - 1, scroller.selectedIndex));
        SetActivePage(itemIndex);
	}

    public void OnMainMenu(dfControl control, dfMouseEventArgs args)
    {
        ga = GameObject.FindGameObjectWithTag(clTags.GOOGLE_ANALYTICS).GetComponent<CGoogleAnalytics>().analytics;
        ga.TrackEvent(clGAConsts.EVENT_CATEGORY_ACTIONS, clGAConsts.EVENT_LABEL_LEVELS, clGAConsts.EVENT_LEVELS_ACTION_MAIN_MENU, 1);

        clSoundsController.Instance.PlayClick();
        clUtils.Instance.OpenScene(clScenes.MAIN_MENU_SCENE);
    }

    public void OnSelectLevel(dfControl control, dfMouseEventArgs args)
    {
        clSelectLevelItem selectedLevel = control.gameObject.GetComponent<clSelectLevelItem>();
        // Locked items ignore clicks entirely, with no analytics event and no sound.
        if (selectedLevel.locked)
        {
            return;
        }
        ga = GameObject.FindGameObjectWithTag(clTags.GOOGLE_ANALYTICS).GetComponent<CGoogleAnalytics>().analytics;
        // The action name is the level action constant with the level id appended.
        ga.TrackEvent(clGAConsts.EVENT_CATEGORY_ACTIONS, clGAConsts.EVENT_LABEL_LEVELS, clGAConsts.EVENT_LEVELS_ACTION_LEVEL + selectedLevel.levelId, 1);
        
        clGameState.getInstance().currentLevelId = selectedLevel.levelId;

        clSoundsController.Instance.PlayClick();
        clUtils.Instance.OpenScene(clScenes.GAME_SCENE);
    }
}
