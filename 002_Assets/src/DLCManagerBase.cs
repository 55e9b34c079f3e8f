using System.Collections.Generic;
using System.Linq;

using AppStore;

using Assets._GarvoVoSharedScripts.IAP;

using garvoVo.BaseLogic.BaseModel;

using I2.Loc;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu's DLC screen: each pack, named by its store SKU, shows its store image and stays
/// locked until the app store holds a receipt for it; the lock's buy button asks the store for it.
/// </summary>
public abstract class DLCManagerBase<TGame, TPlayer, TStatistics> : zfMonoBehaviourSingleton<DLCManagerBase<TGame, TPlayer, TStatistics>>
    where TGame : IBaseGame<TGame, TPlayer, TStatistics>
    where TPlayer : IBasePlayer<TPlayer, TStatistics>
    where TStatistics : IGameStatistics
{
    public string[] Skus;
    public GameObject[] Locks;
    public RawImage[] Images;

    /// <summary>Asks the store which packs are owned, opens their locks and shows each pack's store image.</summary>
    public void Init()
    {
        IAPProductListResult products = new IAPProductListResult();
        products.AllProducts.AddRange(Skus.Select(sku => new IAPProduct { Sku = sku, HasReceipt = Store.HasReceipt(sku) }));
        List<IAPProduct> owned = products.OwnedProducts();
        for (int i = 0; i < Skus.Length; i++)
        {
            RawImage image = Images[i];
            Locks[i].SetActive(!owned.Contains(products.AllProducts[i]));
            IAPDownloadManager.Instance.GetIAP(Skus[i]).Done(texture => image.texture = texture);
        }
    }

    /// <summary>Asks the store to sell the pack; a refusal is shown and the pack stays locked.</summary>
    public void BuyClicked(int index)
    {
        Store.Purchase(Skus[index], reason =>
        {
            SoundManager.Instance.Play("Error");
            LoadingBlockerManager.Instance.ShowBlock(reason, ScriptLocalization.Get("Ok"), LoadingBlockerManager.Instance.HideBlock);
        });
    }
}
