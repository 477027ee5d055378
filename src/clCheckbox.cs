/*
 * Flips isChecked on each click and shows or hides checkIcon to match, starting from the inspector
 * value.
 */
using UnityEngine;

public class clCheckbox : MonoBehaviour
{
    public GameObject checkIcon;
    public bool isChecked;
	
    void Start ()
    {
        checkIcon.SetActive(isChecked);
    }
	
	void Update ()
    {
	}

    public void OnCheckboxClick()
    {
        isChecked = !isChecked;
        checkIcon.SetActive(isChecked);
    }
}
