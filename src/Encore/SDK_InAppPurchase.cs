/*
 * Starts Unity's codeless IAP on Awake by loading the default product catalog and reading
 * CodelessIAPStoreListener.Instance, then logs after one second whether its initialization has
 * completed.
 */
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace ETModel.Encore
{
    public class SDK_InAppPurchase : MonoMgr<SDK_InAppPurchase>
    {
        protected override void Awake()
        {
            base.Awake();

            ProductCatalog.LoadDefaultCatalog();
            var test = CodelessIAPStoreListener.Instance;
            test.GetType();
            Test();
        }
        async void Test()
        {
            await UniRx.Async.UniTask.Delay(1000);
            Log.Test($"CodelessIAPStoreListener.initializationComplete : {CodelessIAPStoreListener.initializationComplete}");
        }
    }
}
