/*
 * Shows a terms consent panel until the user agrees. Agreeing hides it and stores 1 under
 * "tongyi", which hides it on later starts. The two link buttons open the policy pages, and
 * declining quits.
 */
using UnityEngine;
using UnityEngine.UI;

public class TiaoKuan : MonoBehaviour {

    public GameObject panl;
    
    void Start () {
        if(PlayerPrefs.GetInt("tongyi")==1)
        {
            panl.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    public void OpenYinSi()
    {
        Application.OpenURL("http://203.0.113.10:8001/privacy/privacy_app.html");
    }
    public void OpenYongHu()
    {
        Application.OpenURL("http://203.0.113.10:8001/privacy/user_agreement_app.html");

    }
    public void TongYi()
    {
        panl.SetActive(false);
        PlayerPrefs.SetInt("tongyi",1);
    }
    public void BuTongYi()
    {
       Application.Quit();
    }
}
