/*
 * ClosePanel destroys whatever GameObject is assigned to panel, which may be this object or
 * another one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelClose : MonoBehaviour
{

	public GameObject panel;
	void Start()
	{
		
	}

	public void ClosePanel()
	{
		Destroy(panel);
	}
	
}
