/*
 * Syncs the unlocked-skin string with iCloud key-value storage under a single key. Start
 * subscribes to the init, data-received and external-change events, and OnDestroy unsubscribes
 * from them. A successful init marks the user as logged in and requests the stored value. Both
 * incoming-data handlers merge that value with Items.unlockedSkinIds by the same rule, and
 * SetPremium01 pushes the local string after an unlock.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class iCloudUse : BaseIOSFeaturePreview
{
    bool isLogin = false;

    public static iCloudUse instance;

    private string premiumSkins01Key = "pre_miumS_kins01";
    private float v = 1.1f;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        iCloudManager.OnCloudInitAction += OnCloundInitAction;
        iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
        iCloudManager.OnStoreDidChangeExternally += HandleOnStoreDidChangeExternally;
    }

    private void HandleOnStoreDidChangeExternally(List<iCloudData> changedData)
    {
        foreach (iCloudData iData in changedData)
        {

            // A value equal to the local string is ignored, so pushing the local string up does
            // not start another merge.
            if (!iData.IsEmpty && iData.key == premiumSkins01Key && iData.stringValue != Items.unlockedSkinIds)
            {
                // Length stands in for how many skins are unlocked, so a longer local string is
                // pushed up. Otherwise a cloud string beginning "_1_" replaces the local one and
                // every grid cell rechecks its lock, and any other cloud string is overwritten
                // with the local one. Local "_1_3_" against cloud "_1_3_7_" adopts the cloud.
                if(Items.unlockedSkinIds.Length > iData.stringValue.Length)
                {
                    iCloudManager.Instance.setString(premiumSkins01Key, Items.unlockedSkinIds);
                }else if(iData.stringValue.Substring(0, 3) == "_1_")
                {
                    Items.unlockedSkinIds = iData.stringValue;
                    for (int i = 0; i < SkinController.instance.skinGridItemList.Count; i++)
                    {
                        SkinController.instance.skinGridItemList[i].CheckAfterIcloud();
                    }
                }else
                {
                    iCloudManager.Instance.setString(premiumSkins01Key, Items.unlockedSkinIds);
                }
            }
        }

    }

    public void SetPremium01()
    {
        if (isLogin)
        {
            iCloudManager.Instance.setString(premiumSkins01Key, Items.unlockedSkinIds);
        }
        else
        {
            // Without login the warning shows only while the stored counter is below 2, so at most
            // twice.
            if (Items.restoreIcloudWarning < 2)
            {
                Items.restoreIcloudWarning++;
                IOSNativePopUpManager.showMessage("RESTORE", "Login to iCloud on settings app if you wish to access this content in the future or from other devices");
            }
        }
    }

    public void GetString()
    {
        if (isLogin)
        {
            iCloudManager.Instance.requestDataForKey(premiumSkins01Key);
        }
        else
        {
            IOSNativePopUpManager.showMessage("RESTORE", "Login to iCloud on settings app if you wish to restore skins that are unlocked before.");
        }
    }

    /// <summary>
    /// isLogin is set only here, so SetPremium01 and GetString stay in their warning branches until
    /// init succeeds.
    /// </summary>
    void OnCloundInitAction(SA.Common.Models.Result result)
    {
        Debug.Log("icloud OnCloundInitAction");
        if (result.IsSucceeded)
        {
            isLogin = true;
            iCloudManager.Instance.requestDataForKey(premiumSkins01Key);
        }
        else
        {
            Debug.Log("icloud Initialization Failed!");
        }
    }


    void OnCloudDataReceivedAction(iCloudData data)
    {
        if (data.IsEmpty)
        {
            Debug.Log("data is empty");
            // An empty value for the key seeds iCloud with the local string.
            if (data.key == premiumSkins01Key)
            {
                iCloudManager.Instance.setString(premiumSkins01Key, Items.unlockedSkinIds);
            }
        }
        else
        {
            // Uses the same merge rule as external changes.
            if (!data.IsEmpty && data.key == premiumSkins01Key && data.stringValue != Items.unlockedSkinIds)
            {
                if (Items.unlockedSkinIds.Length > data.stringValue.Length)
                {
                    iCloudManager.Instance.setString(premiumSkins01Key, Items.unlockedSkinIds);
                }else if(data.stringValue.Substring(0, 3) == "_1_")
                {
                    Items.unlockedSkinIds = data.stringValue;
                    for (int i = 0; i < SkinController.instance.skinGridItemList.Count; i++)
                    {
                        SkinController.instance.skinGridItemList[i].CheckAfterIcloud();
                    }
                }else
                {
                    iCloudManager.Instance.setString(premiumSkins01Key, Items.unlockedSkinIds);
                }
            }
        }
    }

    public void RestoreSkins()
    {
        GetString();
    }

    void OnDestroy()
    {
        iCloudManager.OnCloudInitAction -= OnCloundInitAction;
        iCloudManager.OnCloudDataReceivedAction -= OnCloudDataReceivedAction;
        iCloudManager.OnStoreDidChangeExternally -= HandleOnStoreDidChangeExternally;
    }


}
