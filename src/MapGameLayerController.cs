/*
 * Handles taps on map buildings: the tapped sprite plays a squash-and-stretch bounce, then most
 * buildings play a magic effect and spawn a loading screen aimed at their page. PlaceBuilding
 * first opens a background picker and loads ShowPage only after a choice is made.
 */
using UnityEngine;
using DG.Tweening;

public class MapGameLayerController : MonoBehaviour
{
    public ParticleSystem magicParticle;
    public Transform bgSelectPopPrefab;

    void OnClick(SpriteLayerInputManager.TouchEvent evt)
    {
        // Three scale steps, 0.2 + 0.2 + 0.15 = 0.55 s, ending at normal scale.
        Sequence s = DOTween.Sequence();
        s.Append(evt.pointerOnObject.transform.DOScale(new Vector3(1.05f, 0.95f, 1), .2f));
        s.Append(evt.pointerOnObject.transform.DOScale(new Vector3(0.95f, 1.05f, 1), .2f));
        s.Append(evt.pointerOnObject.transform.DOScale(new Vector3(1f, 1f, 1f), .15f));
        s.Play();

        string name = evt.pointerOnObject.name;
        
        if (name == "PlaceBuilding")
        {
            OnClickPlaceBuilding(evt);
            return;
        }
        
        // The effect is centred on the building's PolygonCollider2D bounds, so every building that
        // reaches this line needs one.
        magicParticle.transform.position = evt.pointerOnObject.GetComponent<PolygonCollider2D>().bounds.center;
        magicParticle.gameObject.SetActive(true);
        magicParticle.Play();
        AudioManager.Instance.PlaySoundEffect("GuidePage/magic", 1f);

        // The loading object waits 2 s and does not remove itself; the added controller carries
        // the target scene, which stays unset for names not listed below.
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("SceneLoading2"));
        go.GetComponent<SceneLoading2>().delay = 2f;

        SceneLoadingAdsController c = go.AddComponent<SceneLoadingAdsController>();
        c.isAutoRemoveLoading = false;
        switch (name)
        {
            case "BathBuilding":
                c.nextScene = "BathPage";
                break;
            case "FashionBuilding":
                c.nextScene = "DressPage";
                break;
            case "BeautyBuilding":
                c.nextScene = "MakeupPage";
                break;
            case "SpaBuilding":
                c.nextScene = "SpaPage";
                break;
            default:
                break;
        }
    }

    void OnClickPlaceBuilding(SpriteLayerInputManager.TouchEvent evt)
    {
        Transform popTrans = GameObject.Instantiate(bgSelectPopPrefab);
        popTrans.SetParent(GameObject.Find("/Canvas").transform);
        popTrans.localPosition = Vector3.zero;
        popTrans.localScale = Vector3.one;

        popTrans.GetComponent<ShowPageBgSelectPopUp>().Show((index =>
        {
            // The chosen background index is stored in sharedData under "bgindex" before ShowPage
            // loads.
            BasePageManager.sharedData["bgindex"] = index;
            magicParticle.transform.position = evt.pointerOnObject.GetComponent<PolygonCollider2D>().bounds.center;
            magicParticle.gameObject.SetActive(true);
            magicParticle.Play();
            AudioManager.Instance.PlaySoundEffect("GuidePage/magic", 1f);

            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>("SceneLoading2"));
            go.GetComponent<SceneLoading2>().delay = 2f;
            SceneLoadingAdsController c = go.AddComponent<SceneLoadingAdsController>();
            c.isAutoRemoveLoading = false;
            c.nextScene = "ShowPage";
        }));
    }
}
