/*
 * Opens the shop. When the device has a network, LoadShop starts Shop initialisation if needed and
 * waits up to 60 seconds of frame time for Shop.Loaded. It then shows the offline notice if
 * loading has not finished, reports the view, reloads the goods panel and hides the loader.
 */
using UnityEngine;
using System.Collections;

public class ShopUI : MonoBehaviour {
    public GameObject OfflineMode;

    public void EnterShop()
    {
        // StartCoroutine needs an active, enabled component, so the call is skipped otherwise.
        if (isActiveAndEnabled)
        {
            StartCoroutine(this.LoadShop());
        }
    }

    IEnumerator LoadShop()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (!Singleton<Dispather>.GetInstance().Shop.Loaded)
            {
                Singleton<Dispather>.GetInstance().Shop.Init();
            }
            float timer = 0;

            while (!Singleton<Dispather>.GetInstance().Shop.Loaded)
            {
                if (timer > 60)
                {
                    break;
                }
                yield return null;
                timer += Time.deltaTime;
            }
        }

        OfflineMode.SetActive(!Singleton<Dispather>.GetInstance().Shop.Loaded);
        Singleton<Dispather>.GetInstance().Analytics.SendView("Shop");
        FindObjectOfType<ShopGoodsInfo>().Reload();
        Singleton<PlayServices>.GetInstance().HideLoader();
    }

    public void ExitShop()
    {
        Singleton<Dispather>.GetInstance().Analytics.SendView("Main Menu");
    }
}
