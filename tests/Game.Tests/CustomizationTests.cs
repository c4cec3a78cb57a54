using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Soomla;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class CustomizationTests : IDisposable
{
    readonly List<GameObject> made = new List<GameObject>();

    public CustomizationTests()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Directory.CreateTempSubdirectory().FullName);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        // The store registers its currencies on first use; a new data folder holds no money.
        ShopDescription.ClearObsoleteCurrencies();
    }

    public void Dispose()
    {
        foreach (GameObject go in made)
            UnityEngine.Object.DestroyImmediate(go);
        if (Settings.WeakInstance)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance.gameObject);
        ShopDescription.ClearListeners();
        Input.touches = new Touch[0];
    }

    GameObject Make(string name, bool active = true, GameObject parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(active);
        if (parent != null)
            go.transform.parent = parent.transform;
        else
            made.Add(go);
        return go;
    }

    static T Child<T>(GameObject parent) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    static void Press(Component button)
    {
        button.gameObject.SendMessage("OnClick");
    }

    // The screen controller with the given prototypes, held inactive as prefabs are.
    ScreenController Screens(params GameObject[] prefabs)
    {
        GameObject go = Make("UI", false);
        var screens = go.AddComponent<ScreenController>();
        screens.lazyInitialization = true;
        typeof(ScreenController).GetField("_preloadList", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screens, new List<string>());
        screens.linked_prefabs_screens.AddRange(prefabs);
        go.SetActive(true);
        return screens;
    }

    // The bank with one pack of cash for real money.
    GameObject BankPrefab()
    {
        GameObject prefab = Make("Bank", false);
        var bank = prefab.AddComponent<BankScreen>();
        bank.commonRoot = Make("common", true, prefab);
        bank.premiumRoot = Make("premium", true, prefab);
        bank.commonTab = Child<UIButton>(prefab);
        bank.premiumTab = Child<UIButton>(prefab);
        bank.closeButton = Child<UIButton>(prefab);
        var pack = new BankScreen.UiPack { button = Child<UIButton>(bank.commonRoot), price = Child<UILabel>(prefab), amount = Child<UILabel>(prefab) };
        pack.product = pack.button.gameObject.AddComponent<ShopProduct>();
        pack.product.productMarketId = "pack_common_small";
        pack.product.common = 50000;
        bank.uiPacks.Add(pack);
        return prefab;
    }

    [Fact]
    public void APurchaseTheMarketPaysIsStoredAndCheckedAndNothingIsGrantedWithoutTheServersYes()
    {
        ScreenController screens = Screens(BankPrefab());
        PurchasableVirtualItem failed = null;
        ShopDescription.OnPurchaseFailed += (item, reason) => failed = item;
        screens.ShowBank(ScreenController.Transition2Bank.ShopCommon, Money.Type.Common);
        var bank = (BankScreen)screens.current;
        Press(bank.uiPacks[0].button);
        PurchasableVirtualItem pack = bank.uiPacks[0].product.GetItem();

        pack.PayForTestsOnly();

        // The receipt is kept until the check server answers.
        string key = KeyValueStorage.GetValue("INTERNAL_PURCHASES");
        Assert.Equal("pack_common_small", KeyValueStorage.GetValue(key + "ID"));
        Assert.Contains("pack_common_small", KeyValueStorage.GetValue(key + "JSON"));
        // No check server runs here, so the check ends without a yes.
        for (int i = 0; i < 500 && failed == null; i++)
        {
            Frames.Step();
            Thread.Sleep(10);
        }
        Assert.Same(pack, failed);
        Assert.Equal(new Money(0, 0), Settings.Instance.UpdateAndGetFund());
        Assert.Equal(0, pack.GetBalance());
    }

    static Touch Finger(TouchPhase phase, float x)
    {
        return new Touch { fingerId = 1, phase = phase, position = new Vector2(x, 360), pressure = 1 };
    }

    [Fact]
    public void DraggingAFingerAcrossTheGarageTurnsTheCameraAroundTheCar()
    {
        GameObject rig = Make("GarageCamera", false);
        Camera camera = Child<Camera>(rig);
        var mover = rig.AddComponent<GarageCameraMover>();
        typeof(GarageCameraMover).GetField("mainCamera", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(mover, camera);
        var view = rig.AddComponent<GarageFreeViewCameraController>();
        view.cameraMover = mover;
        view.pointOfInterest = Make("car").transform;
        rig.SetActive(true);
        Frames.Run(2);
        Assert.Equal(new Vector3(-5, 0, 0), camera.transform.position);

        // Half the screen's width to the right turns the azimuth by half of its speed, 10.
        Input.touches = new[] { Finger(TouchPhase.Began, 320) };
        Frames.Step();
        Input.touches = new[] { Finger(TouchPhase.Moved, 960) };
        Frames.Step();
        Input.touches = new[] { Finger(TouchPhase.Ended, 960) };
        Frames.Step();
        Input.touches = new Touch[0];
        Frames.RunFor(2f);

        Vector3 expected = -(Quaternion.AngleAxis(5, Vector3.up) * Vector3.right) * 5;
        Assert.True(Vector3.Distance(expected, camera.transform.position) < 0.05f, camera.transform.position.ToString());
    }
}
