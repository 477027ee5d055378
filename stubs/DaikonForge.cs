// Stand-in for the Daikon Forge GUI plug-in: the controls, flow layout and float tween that the
// game's scripts use. Nothing is drawn; the host reads the controls' state and calls the handlers
// that DF's event bindings would.
using System.Linq;
using UnityEngine;

public class dfControl : MonoBehaviour
{
    public int ZOrder;
    public float Width;
    public float Height;
    public Vector3 RelativePosition;
}

public class dfPanel : dfControl
{
    public string BackgroundSprite;
}

public class dfLabel : dfControl
{
    public string Text;
}

public class dfCheckbox : dfControl
{
    public bool IsChecked;
}

/// <summary>
/// selectedIndex is the page the player has swiped to.
/// </summary>
public class dfCoverflow : MonoBehaviour
{
    public int selectedIndex;
}

public class dfMouseEventArgs
{
}

public class dfPanelFlowLayout : MonoBehaviour
{
    /// <summary>
    /// Places the panel's child controls in ZOrder, left to right, in rows as wide as the panel.
    /// </summary>
    public void PerformLayout()
    {
        float width = GetComponent<dfControl>().Width, x = 0, y = 0;
        foreach (dfControl child in transform.children.Select(c => c.GetComponent<dfControl>()).Where(c => c != null).OrderBy(c => c.ZOrder))
        {
            if (x > 0 && x + child.Width > width)
            {
                x = 0;
                y += child.Height;
            }
            child.RelativePosition = new Vector3(x, y, 0);
            x += child.Width;
        }
    }
}

/// <summary>
/// Runs Value from StartValue to EndValue over Length seconds of real time, so it runs while the
/// game is paused.
/// </summary>
public class dfTweenFloat : MonoBehaviour
{
    public float StartValue;
    public float EndValue;
    public float Length = 0.5f;
    public float Value;
    private float elapsed = -1;

    public void Play()
    {
        elapsed = 0;
        Value = StartValue;
    }

    void Update()
    {
        if (elapsed < 0)
        {
            return;
        }
        elapsed += Time.unscaledDeltaTime;
        Value = StartValue + (EndValue - StartValue) * Mathf.Min(1, elapsed / Length);
    }
}
