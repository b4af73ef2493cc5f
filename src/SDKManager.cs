using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SDKManager : MonoBehaviour {
    private static SDKManager instance;
    public bool contact;

    AndroidJavaClass ac;
    AndroidJavaObject ao;
    public int number;
    public int number_1;
    private string[] ads = new string[4];

    private SDKManager() { }

    public static SDKManager GetInstance() {
        if (instance == null) {
            instance = new SDKManager();
        }
        return instance;
    }

    private void Awake() {
        gameObject.name = "SDKManager";//Do not change this name
        if (instance) {
            DestroyImmediate(gameObject);
        } else {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }

    void Start() {
        
        if (PlayerPrefs.GetInt("Contact") == 0 || PlayerPrefs.GetInt("Contact") == 1) {
            contact = true;
        } else if (PlayerPrefs.GetInt("Contact") == 2) {
            contact = false;
        }
        if (Application.platform == RuntimePlatform.Android) {
            ac = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            ao = ac.GetStatic<AndroidJavaObject>("currentActivity");
            StartCoroutine(SDKVerified());
        }
    }

    IEnumerator SDKVerified() {
        yield return new WaitForSeconds(5);
        ao.Call("verified");//Call when You think it necessary
        SendInfo si = new SendInfo();
        si.roleId = "default";//role ID
        si.roleName = "default";//role name
        si.roleLevel = 0;//Role grade 0-150
        si.realmId = "default";//Server ID
        si.realmName = "default";//Server name
        si.chapter = "default";//Game storyline task
        si.combatValue = 0;//combat data
        si.pointValue = 0;//General Data
        string json = JsonUtility.ToJson(si);
        Debug.Log(json);
        ao.Call("sendInfo", json);//Upload player's data to the SDK [param 1 json format。The speed of data update can be determined by the game developer]
    }

    private void InitializeAds(string Method, string adId, string openId, int param, int limit) {
        ao.Call(Method, adId, openId, param, limit);
    }
    private void InitializeAds2(string Method, string[] adIds, string openId, int gravity, int limit) {
        ao.Call(Method, adIds, openId, gravity, limit);
    }
    //display  pay
    /*
     * productName  Name of payment product
     * productDesc  Description of payment product
     * amount  Amount of payment product
     * param  Payment parameter passed to the SDK
    */
    public void ShowPay(string productName, string productDesc,int amount, int param) {
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");//Referencing native SDK through code    
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");//Referencing native SDK through code    
            jo.Call("pay", productName, productDesc, amount, param); //Call pay function
        }

    }

    #region Start Inspection 
    public void JumpCool() {
        if (Application.platform == RuntimePlatform.Android) {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");//Referencing native SDK through code
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");//Referencing native SDK through code
            jo.Call("jump", 3);
        }
    }
    #endregion

    #region  show
    /// <summary>
    /// Request an ad action from the native SDK
    /// </summary>
    /// <param name="Type">Ad action to perform</param>
    /// <param name="param">Parameter passed to the native call</param>
    public void RequestAds(AdType Type, int param) {
        if (Application.platform == RuntimePlatform.Android) {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {//Referencing native SDK through code 
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");//Referencing native SDK through code
                if (jo != null) {
                    if (Type == AdType.ShowBanner) {
                        jo.Call("showBanner", param);//Call of ShowBanner Method
                    } else if (Type == AdType.CloseBanner) {
                        jo.Call("closeBanner", param);//Call of closeBanner Method
                    } else if (Type == AdType.ShowNativeBanner) {
                        jo.Call("showNativeBanner", param);//Call of showNativeBanner Method
                    } else if (Type == AdType.CloseNativeBanner) {
                        jo.Call("closeNativeBanner", param);//Call of closeNativeBanner Method
                    } else if (Type == AdType.ShowInterstitialAd) {
                        jo.Call("showInterstitialAd", param);//Call of showInterstitialAd Method
                    } else if (Type == AdType.ShowReward) {
                        jo.Call("showRewardVideo", param);//Call of ShowReward Method
                    } else if (Type == AdType.ShowManyAdIdInterstitialAd) {
                        jo.Call("showMultipleNativeInterstitialAd", param);//Call of ShowManyAdIdInterstitialAd Method
                    } else if (Type == AdType.ShowNativeInterstitialAd) {
                        jo.Call("showNativeInterstitialAd", param);//Call of ShowNativeInterstitialAd Method
                    } else if (Type == AdType.ShowSplashAd) {
                        jo.Call("showSplashAd");//Call of ShowSplashAd Method
                    }
                }
            }
        }
    }
    public void RequestAd(AdType Type) {
        if (Application.platform != RuntimePlatform.Android) return;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");//Referencing native SDK through code 
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");//Referencing native SDK through code
        if (jo != null) {
            if (Type == AdType.ShowBanner) {
                jo.Call("showBanner");//Call of ShowBanner Method
            } else if (Type == AdType.CloseBanner) {
                jo.Call("closeBanner");//Call of closeBanner Method
            } else if (Type == AdType.ShowNativeBanner) {
                jo.Call("showNativeBanner");//Call of showNativeBanner Method
            } else if (Type == AdType.CloseNativeBanner) {
                jo.Call("closeNativeBanner");//Call of closeNativeBanner Method
            } else if (Type == AdType.ShowInterstitialAd) {
                jo.Call("showInterstitialAd");//Call of showInterstitialAd Method
            } else if (Type == AdType.ShowReward) {
                jo.Call("showRewardVideo");//Call of ShowReward Method
            } else if (Type == AdType.ShowManyAdIdInterstitialAd) {
                jo.Call("showMultipleNativeInterstitialAd");//Call of ShowManyAdIdInterstitialAd Method
            } else if (Type == AdType.ShowNativeInterstitialAd) {
                jo.Call("showNativeInterstitialAd");//Call of ShowNativeInterstitialAd Method
            } else if (Type == AdType.ShowSplashAd) {
                jo.Call("showSplashAd");//Call of ShowSplashAd Method
            }
        }
        jc.Dispose();
    }

    #endregion

    #region  Callback of the callback function (can be ignored)
    public void onAdReady(object obj) {
        Debug.Log("WDunity_onAdReady:" + obj.ToString());
    }

    public void onAdClose(object obj) {
        Debug.Log("WDunity_onAdClose:" + obj.ToString());
    }

    public void onAdShow(object obj) {
        Debug.Log("WDunity_onAdShow:" + obj.ToString());
    }

    public void onAdFailed(object obj) {
        Debug.Log("WDunity_onAdFailed:" + obj.ToString());
    }

    public void onAdClick(object obj) {
        Debug.Log("WDunity_onAdClick:" + obj.ToString());
    }

    public void onAdComplete() {
        if (number_1 == 1) {
            UnlockManager.instance.ShowReward();
            number = 1;
        }
        if (number_1 == 2) {
            UnlockManager.instance.ShowReward_1();
            number = 2;
        }

    }

    #endregion

    #region  Mi SDK

    public void ContactShow(string bo) {
        if (bo == "vivo") {
            contact = true;
            PlayerPrefs.SetInt("Contact", 1);
        } else if (bo == "mi") {
            contact = false;
            PlayerPrefs.SetInt("Contact", 2);
        }
    }

    public void paySuccess(object obj) {
        Debug.Log("WD_LOG_paySuccess : " + (string)obj);
        string reData = obj.ToString();
        payCallBackInfo call = JsonUtility.FromJson<payCallBackInfo>(reData);
        Debug.Log("WD :" + call.param);
        Debug.Log("WD :" + call.msg);
    }

    public void payFailed(object obj) {
        Debug.Log("WD_LOG_payFailed : " + (string)obj);
        string reData = obj.ToString();
        payCallBackInfo call = JsonUtility.FromJson<payCallBackInfo>(reData);
        Debug.Log("WD :" + call.param);
        Debug.Log("WD :" + call.msg);
    }

    public void payCancel(object obj) {
        Debug.Log("WD_LOG_payCancel : " + (string)obj);
        string reData = obj.ToString();
        payCallBackInfo call = JsonUtility.FromJson<payCallBackInfo>(reData);
        Debug.Log("WD :" + call.param);
        Debug.Log("WD :" + call.msg);
    }

    public void onLogin(object obj) {
        Debug.Log("WD_LOG_onLogin : " + (string)obj);
        string reData = obj.ToString();
        loginVerifiedSendInfoCallBackInfo call = JsonUtility.FromJson<loginVerifiedSendInfoCallBackInfo>(reData);
        Debug.Log("WD :" + call.code);
        Debug.Log("WD :" + call.msg);
        if (call.code == callBcakState.CODE_LOGIN_SUCCESS.ToString()) {

        } else if (call.code == callBcakState.CODE_LOGIN_FAILED.ToString()) {

        } else if (call.code == callBcakState.CODE_LOGIN_CANCEL.ToString()) {

        }

    }

    public void onSendInfo(object obj) {
        Debug.Log("WD_LOG_onSendInfo : " + (string)obj);
        string reData = obj.ToString();
        loginVerifiedSendInfoCallBackInfo call = JsonUtility.FromJson<loginVerifiedSendInfoCallBackInfo>(reData);
        Debug.Log("WD :" + call.code);
        Debug.Log("WD :" + call.msg);
        if (call.code == callBcakState.CODE_SEND_INFO_SUCCESS.ToString()) {

        } else if (call.code == callBcakState.CODE_SEND_INFO_FAILED.ToString()) {

        }
    }

    public void onVerified(object obj) {
        Debug.Log("WD_LOG_onVerified : " + (string)obj);
        string reData = obj.ToString();
        loginVerifiedSendInfoCallBackInfo call = JsonUtility.FromJson<loginVerifiedSendInfoCallBackInfo>(reData);
        Debug.Log("WD :" + call.code);
        Debug.Log("WD :" + call.msg);
        if (call.code == callBcakState.CODE_VERIFIED_SUCCESS_18_TO_MAX.ToString()) {//18 years old and above

        } else if (call.code == callBcakState.CODE_VERIFIED_SUCCESS_16_TO_18.ToString()) {//16-18 Years Old

        } else if (call.code == callBcakState.CODE_VERIFIED_SUCCESS_0_TO_16.ToString()) {//0-16 years old

        } else if (call.code == callBcakState.CODE_VERIFIED_FAILED_RESUME_GAME.ToString()) {//Authentication Failure, Resumption of Game

        } else if (call.code == callBcakState.CODE_VERIFIED_FAILED_STOP_GAME.ToString()) {//Authentication failure, stopping the game

        }
    }

    public void Quit_Unity() {
        if (Application.platform == RuntimePlatform.Android) {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {//Referencing native SDK through code 
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");//Referencing native SDK through code
                if (jo != null) {
                    jo.Call("onQuitGame"); //Call a function without parameters
                }
            }
        }
    }


    #endregion

}
