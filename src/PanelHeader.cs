/*
 * Header bar: Start tints the header image with the course's header colour, and each enable shows
 * or hides the debug button from GeneralData.ShowDebugButton and hides the logout and progress
 * objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelHeader : MonoBehaviour
{
    public GameObject debugButton;
	public GameObject LogOut_Button;
	public GameObject progressUpdata;
	public Image header;

    // Use this for initialization
    private void Awake()
    {

    }
    
    // Use this for initialization
    void Start()
    {
		var data = GeneralData.Instance.courseDataLoader.courseData;
		// A clear colour is treated as unset and leaves the image's own colour.
		if (data && data.headerColor != Color.clear)
		{
			header.color = data.headerColor;
		}
    }

	protected void OnEnable()
	{
		if (debugButton != null)
		{
			if (GeneralData.ShowDebugButton)
			{
				debugButton.SetActive(true);
			}
			else
			{
				debugButton.SetActive(false);
			}
		}

		if (LogOut_Button)
		{
			LogOut_Button.SetActive(false);
		}
		if (progressUpdata)
		{
			progressUpdata.SetActive(false);
		}


	}
}
